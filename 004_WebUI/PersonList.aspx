<%@ Page Language="C#" Inherits="WebUI.PersonList" %>
<!DOCTYPE html>
<html>
<head><title>People</title></head>
<body>
    <form id="form1" runat="server">
        <csla:CslaDataSource ID="dsPersonList" runat="server" OnSelectObject="dsPersonList_SelectObject" />
        <asp:GridView ID="gvPersonList" runat="server" DataSourceID="dsPersonList" DataKeyNames="Id"
            AutoGenerateColumns="false" OnSelectedIndexChanged="gvPersonList_SelectedIndexChanged">
            <Columns>
                <asp:CommandField ShowSelectButton="true" />
                <asp:BoundField DataField="Id" HeaderText="Id" />
                <asp:BoundField DataField="FirstName" HeaderText="First name" />
                <asp:BoundField DataField="LastName" HeaderText="Last name" />
                <asp:BoundField DataField="Age" HeaderText="Age" />
            </Columns>
        </asp:GridView>
        <asp:LinkButton ID="lbAdd" runat="server" OnClick="lbAdd_Click">Add a person</asp:LinkButton>
        <asp:Label ID="lblErrors" runat="server" />
        <asp:BulletedList ID="blBrokenRules" runat="server" />
    </form>
</body>
</html>
