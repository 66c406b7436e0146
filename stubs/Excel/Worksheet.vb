' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' A worksheet: its cells in a dictionary keyed by (row, column), its column widths, selection,
' active cell and custom properties.
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Excel

    ''' <summary>What one cell holds.</summary>
    Friend Class CellData
        Public Value As Object
        Public Formula As String
        Public NumberFormat As Object = "General"
        Public Color As Object
        Public Bold As Object = False
        Public Comment As String

        ''' <summary>Entering a value or formula, as typing it in Excel: text starting with "=" is a
        ''' formula (not calculated here, so the value is empty), anything else a value.</summary>
        Public Sub Assign(v As Object)
            If TypeOf v Is ErrorWrapper Then v = DirectCast(v, ErrorWrapper).ErrorCode
            If TypeOf v Is String AndAlso DirectCast(v, String).StartsWith("=") Then
                Formula = DirectCast(v, String)
                Value = Nothing
            Else
                Formula = Nothing
                Value = If("".Equals(v), Nothing, v)
            End If
        End Sub

        Public ReadOnly Property IsEmpty As Boolean
            Get
                Return Value Is Nothing AndAlso Formula Is Nothing AndAlso Comment Is Nothing AndAlso Color Is Nothing AndAlso
                    False.Equals(Bold) AndAlso "General".Equals(NumberFormat)
            End Get
        End Property

        ''' <summary>Takes everything from another cell, or only its value and number format.</summary>
        Public Sub CopyFrom(source As CellData, everything As Boolean)
            Value = source.Value
            NumberFormat = source.NumberFormat
            Formula = If(everything, source.Formula, Nothing)
            If Not everything Then Return
            Color = source.Color
            Bold = source.Bold
            Comment = source.Comment
        End Sub

        Public Function Clone() As CellData
            Return DirectCast(MemberwiseClone(), CellData)
        End Function
    End Class

    Public Class WorksheetClass
        Implements Worksheet

        Friend Const MaxRows As Integer = 1048576
        Friend Const MaxColumns As Integer = 16384
        Friend ReadOnly Book As WorkbookClass
        Private ReadOnly _store As New Dictionary(Of Long, CellData)
        Private ReadOnly _columnWidths As New Dictionary(Of Integer, Object)
        Private _name As String
        Friend Selection As RangeClass
        Friend ActiveCell As RangeClass

        Friend Sub New(book As WorkbookClass, name As String)
            Me.Book = book
            Parent = book
            _name = name
            Selection = New RangeClass(Me, 1, 1, 1, 1)
            ActiveCell = Selection
        End Sub

        Public Property Name As String Implements _Worksheet.Name
            Get
                Return _name
            End Get
            Set(value As String)
                Dim other = Book.FindSheet(value)
                If String.IsNullOrEmpty(value) OrElse (other IsNot Nothing AndAlso other IsNot Me) Then Throw RangeClass.Failure()
                _name = value
            End Set
        End Property

        <Dynamic> Public ReadOnly Property Parent As <Dynamic> Object Implements _Worksheet.Parent

        Public ReadOnly Property Cells As Microsoft.Office.Interop.Excel.Range = New RangeClass(Me, 1, 1, MaxRows, MaxColumns) Implements _Worksheet.Cells
        Public ReadOnly Property Rows As Microsoft.Office.Interop.Excel.Range = New RangeClass(Me, 1, 1, MaxRows, MaxColumns, RangeClass.Kinds.Rows) Implements _Worksheet.Rows
        Public ReadOnly Property Columns As Microsoft.Office.Interop.Excel.Range = New RangeClass(Me, 1, 1, MaxRows, MaxColumns, RangeClass.Kinds.Columns) Implements _Worksheet.Columns

        ''' <summary>From A1, or the first used cell, to the last used row and column.</summary>
        Public ReadOnly Property UsedRange As Microsoft.Office.Interop.Excel.Range Implements _Worksheet.UsedRange
            Get
                Dim used = StoredCells(1, 1, MaxRows, MaxColumns)
                If used.Count = 0 Then Return New RangeClass(Me, 1, 1, 1, 1)
                Return New RangeClass(Me, used.Min(Function(p) p.Row), used.Min(Function(p) p.Column),
                                      used.Max(Function(p) p.Row), used.Max(Function(p) p.Column))
            End Get
        End Property

        ''' <summary>Range["A1"], Range["A1:B2"], Range[cell1, cell2] on this sheet.</summary>
        Public ReadOnly Property Range As New RangeAccessor(Function(c1, c2) RangeClass.Resolve(Me, c1, c2))

        Private ReadOnly Property Worksheet_Range(Cell1 As Object, Optional Cell2 As Object = Nothing) As Microsoft.Office.Interop.Excel.Range Implements _Worksheet.Range
            Get
                Return RangeClass.Resolve(Me, Cell1, Cell2)
            End Get
        End Property

        ''' <summary>The sheet has no AutoFilter, so it never filters rows.</summary>
        Public ReadOnly Property FilterMode As Boolean Implements _Worksheet.FilterMode

        Public Sub ShowAllData() Implements _Worksheet.ShowAllData
        End Sub

        ''' <summary>The sheet holds no pivot tables (nor tables, below).</summary>
        Public Function PivotTables(Optional Index As Object = Nothing) As <Dynamic> Object Implements _Worksheet.PivotTables
            If Index IsNot Nothing AndAlso Not TypeOf Index Is System.Reflection.Missing Then Throw RangeClass.Failure()
            Return New CollectionClass(New Object() {})
        End Function

        Public ReadOnly Property ListObjects As ListObjects = New CollectionClass(New Object() {}) Implements _Worksheet.ListObjects
        Public ReadOnly Property CustomProperties As CustomProperties = New CustomPropertiesClass() Implements _Worksheet.CustomProperties

        ' The cell store. Rows and columns are 1-based; the key is row * 2^15 + column.

        Private Shared Function Key(row As Integer, column As Integer) As Long
            Return CLng(row) * 32768 + column
        End Function

        ''' <summary>The cell's content, or an empty cell that is not stored.</summary>
        Friend Function Peek(row As Integer, column As Integer) As CellData
            SyncLock _store
                Dim cell As CellData = Nothing
                Return If(_store.TryGetValue(Key(row, column), cell), cell, New CellData())
            End SyncLock
        End Function

        Friend Sub Edit(row As Integer, column As Integer, change As Action(Of CellData))
            SyncLock _store
                Dim k = Key(row, column)
                Dim cell As CellData = Nothing
                If Not _store.TryGetValue(k, cell) Then cell = New CellData()
                change(cell)
                If cell.IsEmpty Then _store.Remove(k) Else _store(k) = cell
            End SyncLock
            Book.Changed()
        End Sub

        ''' <summary>The stored (non-empty) cells inside a rectangle.</summary>
        Friend Function StoredCells(row1 As Integer, col1 As Integer, row2 As Integer, col2 As Integer) As List(Of (Row As Integer, Column As Integer, Cell As CellData))
            SyncLock _store
                Return (From p In _store
                        Let r = CInt(p.Key \ 32768), c = CInt(p.Key Mod 32768)
                        Where r >= row1 AndAlso r <= row2 AndAlso c >= col1 AndAlso c <= col2
                        Order By r, c
                        Select (Row:=r, Column:=c, Cell:=p.Value)).ToList()
            End SyncLock
        End Function

        Friend Property ColumnWidth(column As Integer) As Object
            Get
                Dim width As Object = Nothing
                Return If(_columnWidths.TryGetValue(column, width), width, 8.43)
            End Get
            Set(value As Object)
                _columnWidths(column) = value
            End Set
        End Property
    End Class

    Public Class CustomPropertiesClass
        Implements CustomProperties
        Private ReadOnly _list As New List(Of CustomPropertyClass)

        Public Function Add(Name As String, Value As Object) As CustomProperty Implements CustomProperties.Add
            Dim result As New CustomPropertyClass(Name, Value)
            _list.Add(result)
            Return result
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return _list.ToArray().GetEnumerator()
        End Function
    End Class

    Public Class CustomPropertyClass
        Implements CustomProperty

        Friend Sub New(name As String, value As Object)
            Me.Name = name
            Me.Value = value
        End Sub

        Public ReadOnly Property Name As String Implements CustomProperty.Name
        <Dynamic> Public Property Value As <Dynamic> Object Implements CustomProperty.Value
    End Class

End Namespace
