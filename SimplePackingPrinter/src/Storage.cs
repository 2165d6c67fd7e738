// The namespace AutoCalibrate.cs imports; nothing in it is used.
namespace SimplePackingPrinter.Storage
{
}
