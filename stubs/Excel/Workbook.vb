' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' A workbook: its sheets, the active sheet, defined names, custom XML parts and the Saved flag.
Imports System.Runtime.CompilerServices

Namespace Microsoft.Office.Interop.Excel

    Public Class WorkbookClass
        Implements Workbook

        Friend ReadOnly App As ApplicationClass
        Friend ReadOnly SheetList As New List(Of WorksheetClass)
        Friend ReadOnly NameList As New List(Of NameClass)
        Friend ReadOnly XmlParts As New List(Of Microsoft.Office.Core.CustomXMLPartClass)
        Friend ActiveSheetClass As WorksheetClass
        Private _sheetCount As Integer

        Friend Sub New(app As ApplicationClass, name As String)
            Me.App = app
            Parent = app
            Me.Name = name
            AddSheet()
            Saved = True
        End Sub

        Public ReadOnly Property Name As String Implements Workbook.Name

        ''' <summary>The folder the workbook was saved to; empty while it never was.</summary>
        Public Property Path As String = "" Implements Workbook.Path

        Public Property Saved As Boolean Implements Workbook.Saved

        <Dynamic> Public ReadOnly Property Parent As <Dynamic> Object Implements Workbook.Parent

        Public ReadOnly Property Worksheets As Sheets = New SheetsClass(Me) Implements Workbook.Worksheets

        <Dynamic> Public ReadOnly Property ActiveSheet As <Dynamic> Object Implements Workbook.ActiveSheet
            Get
                Return ActiveSheetClass
            End Get
        End Property

        Public ReadOnly Property Names As Names = New NamesClass(Me) Implements Workbook.Names
        Public ReadOnly Property CustomXMLParts As Microsoft.Office.Core.CustomXMLParts = New Microsoft.Office.Core.CustomXMLPartsClass(Me, Nothing) Implements Workbook.CustomXMLParts

        ''' <summary>Like Excel, a new sheet (Sheet1, Sheet2 ...) goes before the active one and
        ''' becomes active.</summary>
        Friend Function AddSheet() As WorksheetClass
            Do
                _sheetCount += 1
            Loop While FindSheet("Sheet" & _sheetCount) IsNot Nothing
            Dim sheet As New WorksheetClass(Me, "Sheet" & _sheetCount)
            SheetList.Insert(If(ActiveSheetClass Is Nothing, 0, SheetList.IndexOf(ActiveSheetClass)), sheet)
            ActiveSheetClass = sheet
            Changed()
            Return sheet
        End Function

        Friend Function FindSheet(name As String) As WorksheetClass
            Return SheetList.Find(Function(s) String.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
        End Function

        Friend Function FindName(name As String) As NameClass
            Return NameList.Find(Function(n) String.Equals(n.Text, name, StringComparison.OrdinalIgnoreCase))
        End Function

        Friend Sub Changed()
            Saved = False
        End Sub
    End Class

    Public Class SheetsClass
        Implements Sheets
        Private ReadOnly _book As WorkbookClass

        Friend Sub New(book As WorkbookClass)
            _book = book
        End Sub

        Public ReadOnly Property Count As Integer Implements Sheets.Count
            Get
                Return _book.SheetList.Count
            End Get
        End Property

        ''' <summary>By 1-based position or by name.</summary>
        <Dynamic> Default Public ReadOnly Property Item(Index As Object) As <Dynamic> Object Implements Sheets.Item
            Get
                Dim sheet As WorksheetClass
                If TypeOf Index Is String Then
                    sheet = _book.FindSheet(CStr(Index))
                Else
                    Dim i = CInt(Index)
                    sheet = If(i >= 1 AndAlso i <= _book.SheetList.Count, _book.SheetList(i - 1), Nothing)
                End If
                If sheet Is Nothing Then Throw RangeClass.Failure()
                Return sheet
            End Get
        End Property

        Public Function Add() As <Dynamic> Object Implements Sheets.Add
            Return _book.AddSheet()
        End Function

        Public Function GetEnumerator() As IEnumerator Implements IEnumerable.GetEnumerator
            Return _book.SheetList.ToArray().GetEnumerator()
        End Function
    End Class

    Public Class NamesClass
        Implements Names
        Private ReadOnly _book As WorkbookClass

        Friend Sub New(book As WorkbookClass)
            _book = book
        End Sub

        ''' <summary>Defines a name for a range (or a reference text such as "=Sheet1!$A$1"); adding
        ''' a name that exists points it at the new range.</summary>
        Public Function Add(Name As Object, RefersTo As Object, Optional Visible As Object = Nothing) As Name Implements Names.Add
            Dim target = RangeClass.Resolve(_book.ActiveSheetClass, RefersTo, Nothing)
            Dim text = CStr(Name)
            Dim result = _book.FindName(text)
            If result Is Nothing Then
                result = New NameClass(_book, text)
                _book.NameList.Add(result)
            End If
            result.Target = target
            _book.Changed()
            Return result
        End Function

        ''' <summary>By name or 1-based position; a missing name fails as in Excel (COMException).</summary>
        Public Function Item(Index As Object) As Name Implements Names.Item
            Dim result As NameClass
            If TypeOf Index Is String Then
                result = _book.FindName(CStr(Index))
            Else
                Dim i = CInt(Index)
                result = If(i >= 1 AndAlso i <= _book.NameList.Count, _book.NameList(i - 1), Nothing)
            End If
            If result Is Nothing Then Throw RangeClass.Failure()
            Return result
        End Function
    End Class

    Public Class NameClass
        Implements Name
        Friend ReadOnly Book As WorkbookClass
        Friend ReadOnly Text As String
        Friend Target As RangeClass
        Private _deleted As Boolean

        Friend Sub New(book As WorkbookClass, text As String)
            Me.Book = book
            Parent = book
            Me.Text = text
        End Sub

        <Dynamic> Public ReadOnly Property Parent As <Dynamic> Object Implements Name.Parent

        Public ReadOnly Property RefersToRange As Range Implements Name.RefersToRange
            Get
                If _deleted Then Throw RangeClass.Failure()
                Return Target
            End Get
        End Property

        ''' <summary>Removes the name; a deleted name fails on further use, as in Excel.</summary>
        Public Sub Delete() Implements Name.Delete
            If _deleted Then Throw RangeClass.Failure()
            _deleted = True
            Book.NameList.Remove(Me)
            Book.Changed()
        End Sub
    End Class

End Namespace
