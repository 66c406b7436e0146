using System;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// TypeIdentifier with this Guid lets the CLR treat this local interface as equivalent to
    /// Excel's own _Worksheet, so only the members declared here are reachable.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        #region _Worksheet Methods
        /// <summary>
        /// Returned as a plain IDispatch object; callers cast it to the parent workbook type
        /// themselves.
        /// </summary>
        [System.Runtime.InteropServices.DispId(150)]
        object Parent
        {
            // InternalCall means the runtime supplies the body; there is no managed
            // implementation.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(150)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// Name has a setter, so renaming the sheet goes through this property as a BStr.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        [System.Runtime.InteropServices.DispId(238)]
        Microsoft.Office.Interop.Excel.Range Cells
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(238)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(241)]
        Microsoft.Office.Interop.Excel.Range Columns
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(241)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// LCIDConversion(0) makes the runtime pass the locale ID as the first unmanaged argument.
        /// </summary>
        [System.Runtime.InteropServices.DispId(800)]
        bool FilterMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            [System.Runtime.InteropServices.DispId(800)]
            get;
        }

        /// <summary>
        /// LCIDConversion(1) puts the locale ID after Index; an omitted Index is sent as a missing
        /// optional argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.LCIDConversion(1)]
        [System.Runtime.InteropServices.DispId(690)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object PivotTables
        (
        [System.Runtime.InteropServices.In]
        [System.Runtime.InteropServices.Optional]
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Index
        );

        /// <summary>
        /// IndexerName exposes this indexer as Range, so C# code writes sheet[cell1] or
        /// sheet[cell1, cell2]; Cell2 is optional.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Range")]
        [System.Runtime.InteropServices.DispId(197)]
        Microsoft.Office.Interop.Excel.Range this[
        [System.Runtime.InteropServices.In]
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Cell1, [System.Runtime.InteropServices.In]
        [System.Runtime.InteropServices.Optional]
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object Cell2
            ]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(197)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(258)]
        Microsoft.Office.Interop.Excel.Range Rows
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(258)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Takes the locale ID as its only unmanaged argument, inserted by the runtime.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.LCIDConversion(0)]
        [System.Runtime.InteropServices.DispId(794)]
        void ShowAllData();

        /// <summary>
        /// Also receives the locale ID through LCIDConversion(0), unlike Cells, Rows and Columns.
        /// </summary>
        [System.Runtime.InteropServices.DispId(412)]
        Microsoft.Office.Interop.Excel.Range UsedRange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(412)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.LCIDConversion(0)]
            get;
        }

        [System.Runtime.InteropServices.DispId(2030)]
        Microsoft.Office.Interop.Excel.CustomProperties CustomProperties
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2030)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ListObjects gives access to the sheet's tables.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2259)]
        Microsoft.Office.Interop.Excel.ListObjects ListObjects {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(2259)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        #endregion
    }
}
