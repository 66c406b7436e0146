' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' A range: a rectangle of cells on one sheet (seen as cells, rows or columns), with Excel's
' addresses, values, formulas, formats, comments, copy and paste, and selection.
Imports System.Globalization
Imports System.Runtime.CompilerServices
Imports System.Runtime.InteropServices
Imports System.Text.RegularExpressions

Namespace Microsoft.Office.Interop.Excel

    Public Class RangeClass
        Implements Range

        ''' <summary>What Count, Item and the enumeration step over: cells, rows or columns.</summary>
        Friend Enum Kinds
            Cells
            Rows
            Columns
        End Enum

        Friend ReadOnly Sheet As WorksheetClass
        Public ReadOnly Property Row As Integer Implements Range.Row
        Public ReadOnly Property Column As Integer Implements Range.Column
        Friend ReadOnly Row2, Col2 As Integer
        Friend ReadOnly Kind As Kinds

        Friend Sub New(sheet As WorksheetClass, row1 As Integer, col1 As Integer, row2 As Integer, col2 As Integer, Optional kind As Kinds = Kinds.Cells)
            If row1 < 1 OrElse col1 < 1 OrElse row2 > WorksheetClass.MaxRows OrElse col2 > WorksheetClass.MaxColumns Then Throw Failure()
            Me.Sheet = sheet
            Parent = sheet
            Me.Row = row1 : Me.Column = col1 : Me.Row2 = row2 : Me.Col2 = col2
            Me.Kind = kind
        End Sub

        ''' <summary>The error Excel raises for a bad reference or a call it refuses.</summary>
        Friend Shared Function Failure() As COMException
            Return New COMException("Exception from HRESULT: 0x800A03EC", &H800A03EC)
        End Function

        Private Shared Function IsMissing(x As Object) As Boolean
            Return x Is Nothing OrElse TypeOf x Is System.Reflection.Missing
        End Function

        ' Addresses: "A1", "$B$2", "A1:C3", "A:B", "1:3", "Sheet1!A1:B2", "'My sheet'!A1",
        ' "[Book1]Sheet1!$A$1", or a defined name.

        Private Shared ReadOnly CellRef As New Regex("^\$?([A-Za-z]{0,3})\$?([0-9]{0,7})$")

        ''' <summary>Range(Cell1, Cell2): each a Range or an address; two give the block between them.</summary>
        Friend Shared Function Resolve(sheet As WorksheetClass, cell1 As Object, cell2 As Object) As RangeClass
            Dim a = ToRange(sheet, cell1)
            If IsMissing(cell2) Then Return a
            Dim b = ToRange(a.Sheet, cell2)
            If b.Sheet IsNot a.Sheet Then Throw Failure()
            Return New RangeClass(a.Sheet, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column), Math.Max(a.Row2, b.Row2), Math.Max(a.Col2, b.Col2))
        End Function

        Private Shared Function ToRange(sheet As WorksheetClass, x As Object) As RangeClass
            If TypeOf x Is RangeClass Then Return DirectCast(x, RangeClass)
            If IsMissing(x) OrElse sheet Is Nothing Then Throw Failure()
            Dim text = CStr(x).Trim()
            If text.StartsWith("=") Then text = text.Substring(1)
            Dim bang = text.LastIndexOf("!"c)
            If bang >= 0 Then
                Dim sheetName = text.Substring(0, bang)
                If sheetName.Length > 1 AndAlso sheetName.StartsWith("'") AndAlso sheetName.EndsWith("'") Then
                    sheetName = sheetName.Substring(1, sheetName.Length - 2).Replace("''", "'")
                End If
                Dim book = sheet.Book
                Dim close = sheetName.IndexOf("]"c)
                If sheetName.StartsWith("[") AndAlso close > 0 Then
                    Dim bookName = sheetName.Substring(1, close - 1)
                    book = book.App.Books.Find(Function(w) String.Equals(w.Name, bookName, StringComparison.OrdinalIgnoreCase))
                    sheetName = sheetName.Substring(close + 1)
                End If
                sheet = book?.FindSheet(sheetName)
                If sheet Is Nothing Then Throw Failure()
                text = text.Substring(bang + 1)
            End If
            Dim parts = text.Split(":"c)
            If parts.Length <= 2 Then
                Dim a = CellRef.Match(parts(0)), b = CellRef.Match(parts(parts.Length - 1))
                If a.Success AndAlso b.Success Then
                    Dim c1 = ColumnNumber(a.Groups(1).Value), r1 = If(a.Groups(2).Value = "", 0, CInt(a.Groups(2).Value))
                    Dim c2 = ColumnNumber(b.Groups(1).Value), r2 = If(b.Groups(2).Value = "", 0, CInt(b.Groups(2).Value))
                    Dim valid = If(parts.Length = 1, c1 > 0 AndAlso r1 > 0,
                                   (c1 > 0) = (c2 > 0) AndAlso (r1 > 0) = (r2 > 0) AndAlso (c1 > 0 OrElse r1 > 0))
                    If valid Then
                        If c1 = 0 Then c1 = 1 : c2 = WorksheetClass.MaxColumns
                        If r1 = 0 Then r1 = 1 : r2 = WorksheetClass.MaxRows
                        Return New RangeClass(sheet, Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2))
                    End If
                End If
            End If
            Dim name = sheet.Book.FindName(text)
            If name Is Nothing Then Throw Failure()
            Return DirectCast(name.RefersToRange, RangeClass)
        End Function

        Private Shared Function ColumnNumber(letters As String) As Integer
            Dim n = 0
            For Each ch In letters.ToUpperInvariant()
                n = n * 26 + (AscW(ch) - AscW("A"c) + 1)
            Next
            Return n
        End Function

        Private Shared Function ColumnLetters(n As Integer) As String
            Dim s = ""
            While n > 0
                s = ChrW(AscW("A"c) + (n - 1) Mod 26) & s
                n = (n - 1) \ 26
            End While
            Return s
        End Function

        ''' <summary>An optional True/False argument (True, or any non-zero number, is True).</summary>
        Private Shared Function Flag(x As Object, defaultValue As Boolean) As Boolean
            If IsMissing(x) Then Return defaultValue
            If TypeOf x Is Boolean Then Return DirectCast(x, Boolean)
            Return Convert.ToDouble(x) <> 0
        End Function

        ' Mono's C# runtime binder fails (IndexOutOfRangeException) on a late-bound lookup of any
        ' public non-default property with parameters, so those are private here (Range_Address,
        ' Range_Offset, Range_Value) and a plain public property of the same name serves dynamic callers.

        ''' <summary>The address with Excel's defaults ("$A$1"), for late-bound callers.</summary>
        Public ReadOnly Property Address As String
            Get
                Return Range_Address()
            End Get
        End Property

        ''' <summary>A1 style; absolute ("$A$1") unless told otherwise; External adds "[Book1]Sheet1!".
        ''' Only A1 style is made, so RelativeTo is not used.</summary>
        Private ReadOnly Property Range_Address(Optional RowAbsolute As Object = Nothing, Optional ColumnAbsolute As Object = Nothing,
                                         Optional ReferenceStyle As XlReferenceStyle = XlReferenceStyle.xlA1,
                                         Optional External As Object = Nothing, Optional RelativeTo As Object = Nothing) As String Implements Range.Address
            Get
                Dim r = If(Flag(RowAbsolute, True), "$", ""), c = If(Flag(ColumnAbsolute, True), "$", "")
                Dim text As String
                If Column = 1 AndAlso Col2 = WorksheetClass.MaxColumns Then
                    text = r & Row & ":" & r & Row2
                ElseIf Row = 1 AndAlso Row2 = WorksheetClass.MaxRows Then
                    text = c & ColumnLetters(Column) & ":" & c & ColumnLetters(Col2)
                Else
                    text = c & ColumnLetters(Column) & r & Row
                    If Row2 <> Row OrElse Col2 <> Column Then text &= ":" & c & ColumnLetters(Col2) & r & Row2
                End If
                If Flag(External, False) Then
                    Dim prefix = "[" & Sheet.Book.Name & "]" & Sheet.Name
                    If Not Regex.IsMatch(Sheet.Name, "^[A-Za-z_][A-Za-z0-9_.]*$") Then prefix = "'" & prefix.Replace("'", "''") & "'"
                    text = prefix & "!" & text
                End If
                Return text
            End Get
        End Property

        ' Shape.

        Public ReadOnly Property Count As Integer Implements Range.Count
            Get
                Select Case Kind
                    Case Kinds.Rows : Return Row2 - Row + 1
                    Case Kinds.Columns : Return Col2 - Column + 1
                    Case Else : Return CInt(CLng(Row2 - Row + 1) * (Col2 - Column + 1))
                End Select
            End Get
        End Property

        Public ReadOnly Property Cells As Range Implements Range.Cells
            Get
                Return New RangeClass(Sheet, Row, Column, Row2, Col2, Kinds.Cells)
            End Get
        End Property

        Public ReadOnly Property Rows As Range Implements Range.Rows
            Get
                Return New RangeClass(Sheet, Row, Column, Row2, Col2, Kinds.Rows)
            End Get
        End Property

        Public ReadOnly Property Columns As Range Implements Range.Columns
            Get
                Return New RangeClass(Sheet, Row, Column, Row2, Col2, Kinds.Columns)
            End Get
        End Property

        ''' <summary>Item(row, column) is the cell at that place counted from this range's top left
        ''' (it may lie outside); Item(i) is the i-th cell (row by row), row or column.</summary>
        <Dynamic> Default Public ReadOnly Property Item(RowIndex As Object, Optional ColumnIndex As Object = Nothing) As <Dynamic> Object Implements Range.Item
            Get
                Dim i = CInt(RowIndex)
                If Not IsMissing(ColumnIndex) Then Return CellAt(Row + i - 1, Column + CInt(ColumnIndex) - 1)
                Select Case Kind
                    Case Kinds.Rows : Return New RangeClass(Sheet, Row + i - 1, Column, Row + i - 1, Col2)
                    Case Kinds.Columns : Return New RangeClass(Sheet, Row, Column + i - 1, Row2, Column + i - 1)
                    Case Else
                        Dim width = Col2 - Column + 1
                        Return CellAt(Row + (i - 1) \ width, Column + (i - 1) Mod width)
                End Select
            End Get
        End Property

        Private Function CellAt(row As Integer, column As Integer) As RangeClass
            Return New RangeClass(Sheet, row, column, row, column)
        End Function

        Private ReadOnly Property Range_Offset(Optional RowOffset As Object = Nothing, Optional ColumnOffset As Object = Nothing) As Range Implements Range.Offset
            Get
                Dim r = If(IsMissing(RowOffset), 0, CInt(RowOffset)), c = If(IsMissing(ColumnOffset), 0, CInt(ColumnOffset))
                Return New RangeClass(Sheet, Row + r, Column + c, Row2 + r, Col2 + c)
            End Get
        End Property

        Public Iterator Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            For i = 1 To Count
                Yield Item(i)
            Next
        End Function

        <Dynamic> Public ReadOnly Property Parent As <Dynamic> Object Implements Range.Parent

        ''' <summary>The defined name that refers to exactly this range; none fails as in Excel.</summary>
        <Dynamic> Public ReadOnly Property Name As <Dynamic> Object Implements Range.Name
            Get
                Dim found = Sheet.Book.NameList.Find(Function(n) n.Target IsNot Nothing AndAlso n.Target.Sheet Is Sheet AndAlso
                    n.Target.Row = Row AndAlso n.Target.Column = Column AndAlso n.Target.Row2 = Row2 AndAlso n.Target.Col2 = Col2)
                If found Is Nothing Then Throw Failure()
                Return found
            End Get
        End Property

        ' Content. One cell gives a scalar; a block gives a 1-based Object(,), as in Excel.

        Friend ReadOnly Property TopLeft As CellData
            Get
                Return Sheet.Peek(Row, Column)
            End Get
        End Property

        Friend Function StoredCells() As List(Of (Row As Integer, Column As Integer, Cell As CellData))
            Return Sheet.StoredCells(Row, Column, Row2, Col2)
        End Function

        Friend Sub EditAll(change As Action(Of CellData))
            For r = Row To Row2
                For c = Column To Col2
                    Sheet.Edit(r, c, change)
                Next
            Next
        End Sub

        Private Function Block(read As Func(Of CellData, Object)) As Object
            If Row = Row2 AndAlso Column = Col2 Then Return read(TopLeft)
            Dim result = Array.CreateInstance(GetType(Object), {Row2 - Row + 1, Col2 - Column + 1}, {1, 1})
            For r = Row To Row2
                For c = Column To Col2
                    result.SetValue(read(Sheet.Peek(r, c)), r - Row + 1, c - Column + 1)
                Next
            Next
            Return result
        End Function

        ''' <summary>Enters a value in every cell, or a 2-D (or 1-D, as one row) array over the block.</summary>
        Private Sub Fill(value As Object)
            Dim values = TryCast(value, Array)
            If values Is Nothing OrElse values.Rank > 2 Then
                EditAll(Sub(cell) cell.Assign(value))
                Return
            End If
            Dim rows = If(values.Rank = 2, values.GetLength(0), 1), cols = values.GetLength(values.Rank - 1)
            For r = 0 To Math.Min(rows, Row2 - Row + 1) - 1
                For c = 0 To Math.Min(cols, Col2 - Column + 1) - 1
                    Dim v = If(values.Rank = 2, values.GetValue(values.GetLowerBound(0) + r, values.GetLowerBound(1) + c),
                               values.GetValue(values.GetLowerBound(0) + c))
                    Sheet.Edit(Row + r, Column + c, Sub(cell) cell.Assign(v))
                Next
            Next
        End Sub

        Private Shared Function ToText(v As Object, culture As CultureInfo) As String
            If TypeOf v Is Boolean Then Return If(CBool(v), "TRUE", "FALSE")
            Return Convert.ToString(v, culture)
        End Function

        <Dynamic> Public Property Value As <Dynamic> Object
            Get
                Return Block(Function(cell) cell.Value)
            End Get
            Set(value As Object)
                Fill(value)
            End Set
        End Property

        Private Property Range_Value(Optional RangeValueDataType As Object = Nothing) As Object Implements Range.Value
            Get
                Return Value
            End Get
            Set(value As Object)
                Me.Value = value
            End Set
        End Property

        ''' <summary>The formula, or for a constant its text ("" when empty).</summary>
        <Dynamic> Public Property Formula As <Dynamic> Object Implements Range.Formula
            Get
                Return Block(Function(cell) If(cell.Formula, ToText(cell.Value, CultureInfo.InvariantCulture)))
            End Get
            Set(value As Object)
                Fill(value)
            End Set
        End Property

        ''' <summary>True when every cell has a formula, False when none has, else DBNull.</summary>
        <Dynamic> Public ReadOnly Property HasFormula As <Dynamic> Object Implements Range.HasFormula
            Get
                Dim formulas = StoredCells().Where(Function(p) p.Cell.Formula IsNot Nothing).LongCount()
                If formulas = 0 Then Return False
                If formulas = CLng(Row2 - Row + 1) * (Col2 - Column + 1) Then Return True
                Return DBNull.Value
            End Get
        End Property

        ''' <summary>The top-left cell's value as shown (no number formats are applied).</summary>
        <Dynamic> Public ReadOnly Property Text As <Dynamic> Object Implements Range.Text
            Get
                Return ToText(TopLeft.Value, CultureInfo.CurrentCulture)
            End Get
        End Property

        ' Formats and comments.

        Public ReadOnly Property Interior As Interior Implements Range.Interior
            Get
                Return New FormatClass(Me)
            End Get
        End Property

        Public ReadOnly Property Font As Font Implements Range.Font
            Get
                Return New FormatClass(Me)
            End Get
        End Property

        <Dynamic> Public Property NumberFormat As <Dynamic> Object Implements Range.NumberFormat
            Get
                Return TopLeft.NumberFormat
            End Get
            Set(value As Object)
                EditAll(Sub(cell) cell.NumberFormat = value)
            End Set
        End Property

        <Dynamic> Public Property ColumnWidth As <Dynamic> Object Implements Range.ColumnWidth
            Get
                Return Sheet.ColumnWidth(Column)
            End Get
            Set(value As Object)
                For c = Column To Col2
                    Sheet.ColumnWidth(c) = value
                Next
            End Set
        End Property

        ''' <summary>Adds a comment to the top-left cell; like Excel, fails if it has one already.</summary>
        Public Function AddComment(Optional Text As Object = Nothing) As Comment Implements Range.AddComment
            If TopLeft.Comment IsNot Nothing Then Throw Failure()
            Dim commentText = If(IsMissing(Text), "", CStr(Text))
            Sheet.Edit(Row, Column, Sub(cell) cell.Comment = commentText)
            Return New CommentClass()
        End Function

        Public Sub ClearComments() Implements Range.ClearComments
            For Each p In StoredCells()
                Sheet.Edit(p.Row, p.Column, Sub(cell) cell.Comment = Nothing)
            Next
        End Sub

        Public Function Clear() As <Dynamic> Object Implements Range.Clear
            For Each p In StoredCells()
                Sheet.Edit(p.Row, p.Column, Sub(cell) cell.CopyFrom(New CellData(), True))
            Next
            Return True
        End Function

        Public Function ClearFormats() As <Dynamic> Object Implements Range.ClearFormats
            Dim blank As New CellData()
            For Each p In StoredCells()
                Sheet.Edit(p.Row, p.Column, Sub(cell)
                                                cell.NumberFormat = blank.NumberFormat
                                                cell.Color = blank.Color
                                                cell.Bold = blank.Bold
                                            End Sub)
            Next
            Return True
        End Function

        ' Copy and paste go through the application's clipboard.

        Public Function Copy() As <Dynamic> Object Implements Range.Copy
            Dim clip(Row2 - Row, Col2 - Column) As CellData
            For r = Row To Row2
                For c = Column To Col2
                    clip(r - Row, c - Column) = Sheet.Peek(r, c).Clone()
                Next
            Next
            Sheet.Book.App.Clipboard = clip
            Return True
        End Function

        ''' <summary>Pastes the copied block at this range's top left: everything (xlPasteAll), or
        ''' values and number formats. Named in lower case because that is how the add-in calls it
        ''' late-bound (COM ignores case, the C# binder does not).</summary>
        Public Function pastespecial(Optional Paste As XlPasteType = XlPasteType.xlPasteAll) As <Dynamic> Object Implements Range.PasteSpecial
            Dim clip = Sheet.Book.App.Clipboard
            If clip Is Nothing Then Throw Failure()
            For r = 0 To clip.GetLength(0) - 1
                For c = 0 To clip.GetLength(1) - 1
                    Dim source = clip(r, c)
                    Sheet.Edit(Row + r, Column + c, Sub(cell) cell.CopyFrom(source, Paste = XlPasteType.xlPasteAll))
                Next
            Next
            Return True
        End Function

        ' Selection.

        ''' <summary>Makes this range the selection (its top-left the active cell) and its sheet and
        ''' workbook active, and raises the application's SheetSelectionChange.</summary>
        Public Function [Select]() As <Dynamic> Object Implements Range.Select
            Sheet.Book.App.ActiveBook = Sheet.Book
            Sheet.Book.ActiveSheetClass = Sheet
            Sheet.Selection = Me
            Sheet.ActiveCell = CellAt(Row, Column)
            Sheet.Book.App.OnSheetSelectionChange(Sheet, Me)
            Return True
        End Function
    End Class

    ''' <summary>A range's fill (Interior) and font: read from its top-left cell, set on all its cells.</summary>
    Public Class FormatClass
        Implements Interior, Font
        Private ReadOnly _range As RangeClass

        Friend Sub New(range As RangeClass)
            _range = range
        End Sub

        ''' <summary>The fill colour (an OLE colour); white (16777215) when there is no fill.</summary>
        <Dynamic> Public Property Color As <Dynamic> Object Implements Interior.Color
            Get
                Return If(_range.TopLeft.Color, 16777215.0)
            End Get
            Set(value As Object)
                _range.EditAll(Sub(cell) cell.Color = value)
            End Set
        End Property

        <Dynamic> Public Property Bold As <Dynamic> Object Implements Font.Bold
            Get
                Return _range.TopLeft.Bold
            End Get
            Set(value As Object)
                _range.EditAll(Sub(cell) cell.Bold = value)
            End Set
        End Property
    End Class

    Public Class CommentClass
        Implements Comment
    End Class

End Namespace
