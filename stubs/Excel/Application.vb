' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' The application: its workbooks, the active workbook, sheet, cell and selection, the status bar,
' the cursor, Evaluate, Range and the one window. Public members carry the same names as Excel's so
' that late-bound (dynamic) callers find them too.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    Public Class ApplicationClass
        Implements Application

        Friend ReadOnly Books As New List(Of WorkbookClass)
        Friend Clipboard As CellData(,)
        Friend ActiveBook As WorkbookClass
        Private _bookCount As Integer
        Private _statusBar As Object = False

        Public Event SheetSelectionChange As AppEvents_SheetSelectionChangeEventHandler Implements AppEvents_Event.SheetSelectionChange

        Friend Sub OnSheetSelectionChange(sheet As Object, target As Range)
            RaiseEvent SheetSelectionChange(sheet, target)
        End Sub

        Public ReadOnly Property ActiveWorkbook As Workbook Implements _Application.ActiveWorkbook
            Get
                Return ActiveBook
            End Get
        End Property

        Friend ReadOnly Property ActiveSheetClass As WorksheetClass
            Get
                If ActiveBook Is Nothing Then Throw RangeClass.Failure()
                Return ActiveBook.ActiveSheetClass
            End Get
        End Property

        <Dynamic> Public ReadOnly Property ActiveSheet As <Dynamic> Object Implements _Application.ActiveSheet
            Get
                Return ActiveBook?.ActiveSheetClass
            End Get
        End Property

        Public ReadOnly Property ActiveCell As Range Implements _Application.ActiveCell
            Get
                Return ActiveBook?.ActiveSheetClass.ActiveCell
            End Get
        End Property

        <Dynamic> Public ReadOnly Property Selection As <Dynamic> Object Implements _Application.Selection
            Get
                Return ActiveBook?.ActiveSheetClass.Selection
            End Get
        End Property

        Public ReadOnly Property ActiveWindow As Window = New WindowClass(Me) Implements _Application.ActiveWindow
        Public ReadOnly Property Windows As Windows = New CollectionClass(New Object() {ActiveWindow}) Implements _Application.Windows

        ''' <summary>Excel's status bar shows its own text again when it is set to False.</summary>
        <Dynamic> Public Property StatusBar As <Dynamic> Object Implements _Application.StatusBar
            Get
                Return _statusBar
            End Get
            Set(value As Object)
                _statusBar = If(value, False)
            End Set
        End Property

        Public Property Cursor As XlMousePointer = XlMousePointer.xlDefault Implements _Application.Cursor
        Public Property EnableEvents As Boolean = True Implements _Application.EnableEvents
        Public Property Interactive As Boolean = True Implements _Application.Interactive

        Public ReadOnly Property Workbooks As Workbooks = New WorkbooksClass(Me) Implements _Application.Workbooks

        Friend Function AddWorkbook() As WorkbookClass
            _bookCount += 1
            Dim book As New WorkbookClass(Me, "Book" & _bookCount)
            Books.Add(book)
            ActiveBook = book
            Return book
        End Function

        Public ReadOnly Property Worksheets As Sheets Implements _Application.Worksheets
            Get
                Return ActiveBook?.Worksheets
            End Get
        End Property

        Public ReadOnly Property Dialogs As Dialogs = New DialogClass() Implements _Application.Dialogs
        Public ReadOnly Property WorksheetFunction As WorksheetFunction = New WorksheetFunctionClass() Implements _Application.WorksheetFunction

        ''' <summary>Range["A1"], Range["Sheet1!A1:B2"], Range[cell1, cell2] on the active sheet.</summary>
        Public ReadOnly Property Range As New RangeAccessor(Function(c1, c2) RangeClass.Resolve(ActiveSheetClass, c1, c2))

        Private ReadOnly Property Application_Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range Implements _Application.Range
            Get
                Return RangeClass.Resolve(ActiveSheetClass, Cell1, Cell2)
            End Get
        End Property

        ''' <summary>A reference ("A1", "=Sheet1!A1:B2", a defined name) gives its Range; anything else
        ''' comes back as the text given, since this stand-in has no formula engine.</summary>
        Public Function Evaluate(Name As Object) As <Dynamic> Object Implements _Application.Evaluate
            Try
                Return RangeClass.Resolve(ActiveSheetClass, Name, Nothing)
            Catch ex As Exception When TypeOf ex Is COMException OrElse TypeOf ex Is InvalidCastException
                Return Name
            End Try
        End Function

        Public Function Intersect(Arg1 As Range, Arg2 As Range) As Range Implements _Application.Intersect
            Dim a = DirectCast(Arg1, RangeClass), b = DirectCast(Arg2, RangeClass)
            If a.Sheet IsNot b.Sheet Then Return Nothing
            Dim r1 = Math.Max(a.Row, b.Row), r2 = Math.Min(a.Row2, b.Row2)
            Dim c1 = Math.Max(a.Column, b.Column), c2 = Math.Min(a.Col2, b.Col2)
            If r1 > r2 OrElse c1 > c2 Then Return Nothing
            Return New RangeClass(a.Sheet, r1, c1, r2, c2)
        End Function
    End Class

    ''' <summary>What Range returns on an ApplicationClass or WorksheetClass, so that late-bound
    ''' callers (d.Range[a, b]) can index it like Excel's indexed property.</summary>
    Public Class RangeAccessor
        Private ReadOnly _resolve As Func(Of Object, Object, RangeClass)

        Friend Sub New(resolve As Func(Of Object, Object, RangeClass))
            _resolve = resolve
        End Sub

        Default Public ReadOnly Property Item(Cell1 As Object, Optional Cell2 As Object = Nothing) As Range
            Get
                Return _resolve(Cell1, Cell2)
            End Get
        End Property
    End Class

    Public Class WorkbooksClass
        Implements Workbooks
        Private ReadOnly _app As ApplicationClass

        Friend Sub New(app As ApplicationClass)
            _app = app
        End Sub

        ''' <summary>A new workbook (Book1, Book2 ...) with one sheet "Sheet1"; it becomes active.</summary>
        Public Function Add() As Workbook Implements Workbooks.Add
            Return _app.AddWorkbook()
        End Function
    End Class

    Public Class WindowClass
        Implements Window
        Private ReadOnly _app As ApplicationClass

        Friend Sub New(app As ApplicationClass)
            _app = app
        End Sub

        Public ReadOnly Property Hwnd As Integer Implements Window.Hwnd

        Public ReadOnly Property RangeSelection As Range Implements Window.RangeSelection
            Get
                Return _app.ActiveSheetClass.Selection
            End Get
        End Property

        Public Function Activate() As <Dynamic> Object Implements Window.Activate
            Return True
        End Function
    End Class

    ''' <summary>The built-in dialogs; showing one ends at once as if the user pressed OK.</summary>
    Public Class DialogClass
        Implements Dialogs, Dialog

        Default Public ReadOnly Property Item(Index As XlBuiltInDialog) As Dialog Implements Dialogs.Item
            Get
                Return Me
            End Get
        End Property

        Public Function Show() As Boolean Implements Dialog.Show
            Return True
        End Function
    End Class

    Public Class WorksheetFunctionClass
        Implements WorksheetFunction

        ''' <summary>The number of non-empty cells (a value or a formula) in a range, or 1 for a value.</summary>
        Public Function CountA(Arg1 As Object) As Double Implements WorksheetFunction.CountA
            Dim range = TryCast(Arg1, RangeClass)
            If range Is Nothing Then Return If(Arg1 Is Nothing, 0, 1)
            Return range.StoredCells().Where(Function(p) p.Cell.Value IsNot Nothing OrElse p.Cell.Formula IsNot Nothing).Count()
        End Function
    End Class

    ''' <summary>A read-only list of objects: the windows, and the sheet's (always empty) tables and
    ''' pivot tables.</summary>
    Public Class CollectionClass
        Implements Windows, ListObjects, PivotTables
        Private ReadOnly _items As IEnumerable

        Friend Sub New(items As IEnumerable)
            _items = items
        End Sub

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return _items.GetEnumerator()
        End Function
    End Class

End Namespace
