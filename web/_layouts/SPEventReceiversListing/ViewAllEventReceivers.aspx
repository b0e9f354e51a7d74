<%@ Page Language="C#" Inherits="SPEventReceiverListing.Layouts.SPEventReceiversListing.ViewAllEventReceivers, SPEventReceiverListing" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<html>
<head><title><asp:Literal ID="lblPageTitle" runat="server" /></title></head>
<body>
<form runat="server">
<h1><asp:Literal ID="lblPageTitleInTitleArea" runat="server" /></h1>
<asp:Label ID="lblCount" runat="server" />
<SharePoint:SPGridView ID="grdView" runat="server" />
</form>
</body>
</html>
