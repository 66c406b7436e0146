' Stand-in for Excel's object model (an in-memory workbook), not Microsoft's interop assembly.
' Microsoft.Office.Core: a workbook's custom XML parts, kept as text with the namespace of their
' root element.
Imports System.Runtime.InteropServices
Imports System.Xml.Linq
Imports Microsoft.Office.Interop.Excel

Namespace Microsoft.Office.Core

    <ComImport, Guid("000CDB09-0000-0000-C000-000000000046")>
    Public Interface CustomXMLParts
        ReadOnly Property Count As Integer
        Default ReadOnly Property Item(Index As Object) As CustomXMLPart
        Function Add(XML As String) As CustomXMLPart
        Function SelectByNamespace(NamespaceURI As String) As CustomXMLParts
    End Interface

    <ComImport, Guid("000CDB08-0000-0000-C000-000000000046")>
    Public Interface CustomXMLPart
        ReadOnly Property XML As String
        Sub Delete()
    End Interface

    ''' <summary>A workbook's parts, or those in one namespace.</summary>
    Public Class CustomXMLPartsClass
        Implements CustomXMLParts
        Private ReadOnly _book As WorkbookClass
        Private ReadOnly _namespaceUri As String

        Friend Sub New(book As WorkbookClass, namespaceUri As String)
            _book = book
            _namespaceUri = namespaceUri
        End Sub

        Private Function Parts() As List(Of CustomXMLPartClass)
            Return _book.XmlParts.FindAll(Function(p) _namespaceUri Is Nothing OrElse p.NamespaceURI = _namespaceUri)
        End Function

        Public ReadOnly Property Count As Integer Implements CustomXMLParts.Count
            Get
                Return Parts().Count
            End Get
        End Property

        ''' <summary>1-based; a missing part fails as in Office (COMException).</summary>
        Default Public ReadOnly Property Item(Index As Object) As CustomXMLPart Implements CustomXMLParts.Item
            Get
                Dim i = CInt(Index), list = Parts()
                If i < 1 OrElse i > list.Count Then Throw RangeClass.Failure()
                Return list(i - 1)
            End Get
        End Property

        ''' <summary>Stores the XML in the workbook; text that is not XML fails (COMException).</summary>
        Public Function Add(XML As String) As CustomXMLPart Implements CustomXMLParts.Add
            Dim root As XElement
            Try
                root = XDocument.Parse(XML).Root
            Catch ex As Exception
                Throw New COMException(ex.Message, &H80004005)
            End Try
            Dim part As New CustomXMLPartClass(_book, XML, root.Name.NamespaceName)
            _book.XmlParts.Add(part)
            _book.Changed()
            Return part
        End Function

        Public Function SelectByNamespace(NamespaceURI As String) As CustomXMLParts Implements CustomXMLParts.SelectByNamespace
            Return New CustomXMLPartsClass(_book, NamespaceURI)
        End Function
    End Class

    Public Class CustomXMLPartClass
        Implements CustomXMLPart
        Private ReadOnly _book As WorkbookClass
        Friend ReadOnly NamespaceURI As String

        Friend Sub New(book As WorkbookClass, xml As String, namespaceUri As String)
            _book = book
            Me.XML = xml
            Me.NamespaceURI = namespaceUri
        End Sub

        Public ReadOnly Property XML As String Implements CustomXMLPart.XML

        Public Sub Delete() Implements CustomXMLPart.Delete
            _book.XmlParts.Remove(Me)
            _book.Changed()
        End Sub
    End Class

End Namespace
