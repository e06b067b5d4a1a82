<%@ WebService Language="C#" CodeBehind="vend_sales.asmx.cs" Class="ws_otomat_uygulama.vend_sales" %>
