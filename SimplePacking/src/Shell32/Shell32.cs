/*
 * Declares COM interop views of two Shell automation interfaces, a folder and an item within it,
 * so callers can read a folder's title, look up an item by name and read detail column text for
 * it.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The GUID and TypeIdentifier let this local declaration stand for the COM interface through
    /// type equivalence.
    /// </summary>
    [ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [TypeIdentifier]
    [DefaultMember("Title")]
    public interface Folder
    {
        [DispId(0)]
        string Title
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(1610743813)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        FolderItem ParseName([In][MarshalAs(UnmanagedType.BStr)] string bName);

        /// <summary>
        /// UnmanagedType.Struct marshals vItem as a VARIANT, so it can carry an item such as one
        /// from ParseName; iColumn picks which detail string comes back.
        /// </summary>
        [DispId(1610743817)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string GetDetailsOf([In][MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
    }

    [ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    public interface FolderItem
    {
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [DispId(0)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }

    }

}
