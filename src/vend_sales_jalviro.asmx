<%@ WebService Language="C#" CodeBehind="vend_sales_jalviro.asmx.cs" Class="ws_otomat_uygulama.vend_sales_jalviro" %>
