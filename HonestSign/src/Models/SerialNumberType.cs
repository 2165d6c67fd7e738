/*
 * Names the two serial number types as enum members.
 */
namespace HonestSign.Models
{
    public enum SerialNumberType
    {
        SELF_MADE, OPERATOR
    }
}
