<%@ Page Language="C#" Inherits="WebUI.PersonEdit" %>
<!DOCTYPE html>
<html>
<head><title>Person</title></head>
<body>
    <form id="form1" runat="server">
        <csla:CslaDataSource ID="dsPerson" runat="server" OnSelectObject="dsPerson_SelectObject"
            OnInsertObject="dsPerson_InsertObject" OnUpdateObject="dsPerson_UpdateObject" />
        <asp:DetailsView ID="dvPerson" runat="server" DataSourceID="dsPerson" DataKeyNames="Id"
            AutoGenerateRows="false" OnItemCommand="dvPerson_ItemCommand"
            OnItemInserted="dvPerson_ItemInserted" OnItemUpdated="dvPerson_ItemUpdated">
            <Fields>
                <asp:BoundField DataField="Id" HeaderText="Id" ReadOnly="true" InsertVisible="false" />
                <asp:BoundField DataField="FirstName" HeaderText="First name" />
                <asp:BoundField DataField="LastName" HeaderText="Last name" />
                <asp:BoundField DataField="Age" HeaderText="Age" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button ID="btnEdit" runat="server" CommandName="Edit" Text="Edit" />
                        <asp:Button ID="btnDelete" runat="server" CommandName="Delete" Text="Delete" />
                        <asp:Button ID="btnViewAll" runat="server" CommandName="ViewAll" Text="View all" />
                    </ItemTemplate>
                    <EditItemTemplate>
                        <asp:Button ID="btnUpdate" runat="server" CommandName="Update" Text="Update" />
                        <asp:Button ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" />
                    </EditItemTemplate>
                    <InsertItemTemplate>
                        <asp:Button ID="btnInsert" runat="server" CommandName="Insert" Text="Insert" />
                        <asp:Button ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" />
                    </InsertItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
        <asp:Label ID="lblChanged" runat="server" />
        <asp:Label ID="lblErrors" runat="server" />
        <asp:BulletedList ID="blBrokenRules" runat="server" />
    </form>
</body>
</html>
