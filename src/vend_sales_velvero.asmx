<%@ WebService Language="C#" CodeBehind="vend_sales_velvero.asmx.cs" Class="ws_otomat_uygulama.vend_sales_velvero" %>
