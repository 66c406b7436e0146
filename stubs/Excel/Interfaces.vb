' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' The interfaces the add-in calls, with only the members it calls. They are ComImport so that C#
' callers may use Excel's indexed properties (Range[a, b], Offset[1, 0], get_Value(...)); members
' that are Object in Excel are marked Dynamic, as C# sees them with embedded interop types.
' The classes in the other files implement them over an in-memory workbook.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    Public Enum XlReferenceStyle
        xlA1 = 1
    End Enum

    Public Enum XlPasteType
        xlPasteAll = -4104
        xlPasteValuesAndNumberFormats = 12
    End Enum

    Public Enum XlBuiltInDialog
        xlDialogFunctionWizard = 450
    End Enum

    Public Enum XlMousePointer
        xlIBeam = 3
        xlDefault = -4143
        xlNorthwestArrow = 1
        xlWait = 2
    End Enum

    <ComImport, Guid("000208D5-0000-0000-C000-000000000046")>
    Public Interface _Application
        ReadOnly Property ActiveCell As Range
        ReadOnly Property ActiveWorkbook As Workbook
        <Dynamic> ReadOnly Property ActiveSheet As <Dynamic> Object
        ReadOnly Property ActiveWindow As Window
        <Dynamic> ReadOnly Property Selection As <Dynamic> Object
        <Dynamic> Property StatusBar As <Dynamic> Object
        Property Cursor As XlMousePointer
        Property EnableEvents As Boolean
        Property Interactive As Boolean
        ReadOnly Property Workbooks As Workbooks
        ReadOnly Property Worksheets As Sheets
        ReadOnly Property Windows As Windows
        ReadOnly Property Dialogs As Dialogs
        ReadOnly Property WorksheetFunction As WorksheetFunction
        ReadOnly Property Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
        Function Evaluate(Name As Object) As <Dynamic> Object
        Function Intersect(Arg1 As Range, Arg2 As Range) As Range
    End Interface

    Public Delegate Sub AppEvents_SheetSelectionChangeEventHandler(Sh As Object, Target As Range)

    Public Interface AppEvents_Event
        Event SheetSelectionChange As AppEvents_SheetSelectionChangeEventHandler
    End Interface

    <ComImport, Guid("000208D5-0000-0000-C000-000000000046")>
    Public Interface Application
        Inherits _Application, AppEvents_Event
    End Interface

    <ComImport, Guid("000208DB-0000-0000-C000-000000000046")>
    Public Interface Workbooks
        Function Add() As Workbook
    End Interface

    <ComImport, Guid("000208DA-0000-0000-C000-000000000046")>
    Public Interface Workbook
        ReadOnly Property Name As String
        ReadOnly Property Path As String
        Property Saved As Boolean
        <Dynamic> ReadOnly Property Parent As <Dynamic> Object
        ReadOnly Property Worksheets As Sheets
        <Dynamic> ReadOnly Property ActiveSheet As <Dynamic> Object
        ReadOnly Property Names As Names
        ReadOnly Property CustomXMLParts As Microsoft.Office.Core.CustomXMLParts
    End Interface

    <ComImport, Guid("000208D7-0000-0000-C000-000000000046")>
    Public Interface Sheets
        Inherits IEnumerable
        ReadOnly Property Count As Integer
        <Dynamic> Default ReadOnly Property Item(Index As Object) As <Dynamic> Object
        Function Add() As <Dynamic> Object
    End Interface

    ' The members listed by the compiler-embedded copy 001_SeoTools/src/Microsoft/Office/Interop/Excel/_Worksheet.cs.
    <ComImport, Guid("000208D8-0000-0000-C000-000000000046")>
    Public Interface _Worksheet
        <Dynamic> ReadOnly Property Parent As <Dynamic> Object
        Property Name As String
        ReadOnly Property Cells As Range
        ReadOnly Property Columns As Range
        ReadOnly Property Rows As Range
        ReadOnly Property UsedRange As Range
        ReadOnly Property Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
        ReadOnly Property FilterMode As Boolean
        Sub ShowAllData()
        Function PivotTables(Optional Index As Object = Nothing) As <Dynamic> Object
        ReadOnly Property CustomProperties As CustomProperties
        ReadOnly Property ListObjects As ListObjects
    End Interface

    <ComImport, Guid("000208D8-0000-0000-C000-000000000046")>
    Public Interface Worksheet
        Inherits _Worksheet
    End Interface

    <ComImport, Guid("00020846-0000-0000-C000-000000000046")>
    Public Interface Range
        Inherits IEnumerable
        <Dynamic> Property Value(Optional RangeValueDataType As Object = Nothing) As <Dynamic> Object
        <Dynamic> Property Formula As <Dynamic> Object
        <Dynamic> ReadOnly Property HasFormula As <Dynamic> Object
        <Dynamic> ReadOnly Property Text As <Dynamic> Object
        ReadOnly Property Row As Integer
        ReadOnly Property Column As Integer
        ReadOnly Property Count As Integer
        ReadOnly Property Cells As Range
        ReadOnly Property Rows As Range
        ReadOnly Property Columns As Range
        <Dynamic> Default ReadOnly Property Item(RowIndex As Object, Optional ColumnIndex As Object = Nothing) As <Dynamic> Object
        ReadOnly Property Offset(Optional RowOffset As Object = Nothing, Optional ColumnOffset As Object = Nothing) As Range
        ReadOnly Property Address(Optional RowAbsolute As Object = Nothing, Optional ColumnAbsolute As Object = Nothing,
                                  Optional ReferenceStyle As XlReferenceStyle = XlReferenceStyle.xlA1,
                                  Optional External As Object = Nothing, Optional RelativeTo As Object = Nothing) As String
        <Dynamic> ReadOnly Property Parent As <Dynamic> Object
        <Dynamic> ReadOnly Property Name As <Dynamic> Object
        ReadOnly Property Interior As Interior
        ReadOnly Property Font As Font
        <Dynamic> Property NumberFormat As <Dynamic> Object
        <Dynamic> Property ColumnWidth As <Dynamic> Object
        Function AddComment(Optional Text As Object = Nothing) As Comment
        Sub ClearComments()
        Function Clear() As <Dynamic> Object
        Function ClearFormats() As <Dynamic> Object
        Function Copy() As <Dynamic> Object
        Function PasteSpecial(Optional Paste As XlPasteType = XlPasteType.xlPasteAll) As <Dynamic> Object
        Function [Select]() As <Dynamic> Object
    End Interface

    <ComImport, Guid("000208B8-0000-0000-C000-000000000046")>
    Public Interface Names
        Function Add(Name As Object, RefersTo As Object, Optional Visible As Object = Nothing) As Name
        Function Item(Index As Object) As Name
    End Interface

    <ComImport, Guid("000208B9-0000-0000-C000-000000000046")>
    Public Interface Name
        <Dynamic> ReadOnly Property Parent As <Dynamic> Object
        ReadOnly Property RefersToRange As Range
        Sub Delete()
    End Interface

    <ComImport, Guid("00020893-0000-0000-C000-000000000046")>
    Public Interface Window
        ReadOnly Property Hwnd As Integer
        ReadOnly Property RangeSelection As Range
        Function Activate() As <Dynamic> Object
    End Interface

    <ComImport, Guid("00020892-0000-0000-C000-000000000046")>
    Public Interface Windows
        Inherits IEnumerable
    End Interface

    <ComImport, Guid("00020879-0000-0000-C000-000000000046")>
    Public Interface Dialogs
        Default ReadOnly Property Item(Index As XlBuiltInDialog) As Dialog
    End Interface

    <ComImport, Guid("0002087A-0000-0000-C000-000000000046")>
    Public Interface Dialog
        Function Show() As Boolean
    End Interface

    <ComImport, Guid("00020845-0000-0000-C000-000000000046")>
    Public Interface WorksheetFunction
        Function CountA(Arg1 As Object) As Double
    End Interface

    <ComImport, Guid("00020870-0000-0000-C000-000000000046")>
    Public Interface Interior
        <Dynamic> Property Color As <Dynamic> Object
    End Interface

    <ComImport, Guid("0002084D-0000-0000-C000-000000000046")>
    Public Interface Font
        <Dynamic> Property Bold As <Dynamic> Object
    End Interface

    <ComImport, Guid("00024427-0000-0000-C000-000000000046")>
    Public Interface Comment
    End Interface

    <ComImport, Guid("00024452-0000-0000-C000-000000000046")>
    Public Interface CustomProperties
        Inherits IEnumerable
        Function Add(Name As String, Value As Object) As CustomProperty
    End Interface

    <ComImport, Guid("00024453-0000-0000-C000-000000000046")>
    Public Interface CustomProperty
        ReadOnly Property Name As String
        <Dynamic> Property Value As <Dynamic> Object
    End Interface

    <ComImport, Guid("00024470-0000-0000-C000-000000000046")>
    Public Interface ListObjects
        Inherits IEnumerable
    End Interface

    <ComImport, Guid("00020873-0000-0000-C000-000000000046")>
    Public Interface PivotTables
        Inherits IEnumerable
    End Interface

    <ComImport, Guid("00020872-0000-0000-C000-000000000046")>
    Public Interface PivotTable
    End Interface

End Namespace
