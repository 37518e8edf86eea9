<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Register Assembly="DalvaRix.Web.Controls" Namespace="DalvaRix.Web.Controls" TagPrefix="dx" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Columns.Add("Parent");
            table.Rows.Add("1", "Fruit", "0");
            table.Rows.Add("11", "Apple", "1");
            table.Rows.Add("12", "Pear", "1");
            table.Rows.Add("2", "Vegetable", "0");
            table.Rows.Add("21", "Carrot", "2");
            Kinds.ListDataTable = table;
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            Result.Text = Server.HtmlEncode("Area: " + Area.SelectedValues + " / " + Area.SelectedTexts
                + "; Kinds: " + Kinds.Text + " / " + Kinds.SText
                + "; Colors: " + Colors.SelectedValues + " / " + Colors.SelectedTexts);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>DalvaRix web controls</title></head>
<body>
<form id="form1" runat="server">
    <dx:ServerControl1 ID="Hello" runat="server" Text="DalvaRix web controls" />
    <dx:DivFieldset ID="Box" runat="server" FieldsetTitle="Choose">
        <p>Area: <dx:AreaDropList ID="Area" runat="server" BindButtonsID="Submit" /></p>
        <p>Kind: <dx:CascadeDropList ID="Kinds" runat="server" SelectItems="kind,item" TextField="Name"
            ValueField="Id" ParentField="Parent" PKField="Id" TopParentValue="0" PleaseSelect="- choose -"
            BindButtonsID="Submit" /></p>
        <dx:MultiCheckBoxList ID="Colors" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="r">Red</asp:ListItem>
            <asp:ListItem Value="g">Green</asp:ListItem>
            <asp:ListItem Value="b">Blue</asp:ListItem>
        </dx:MultiCheckBoxList>
    </dx:DivFieldset>
    <asp:Button ID="Submit" runat="server" Text="Submit" />
    <p><asp:Label ID="Result" runat="server" /></p>
</form>
</body>
</html>
