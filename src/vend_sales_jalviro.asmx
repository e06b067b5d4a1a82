<%@ WebService Language="C#" CodeBehind="Service1.asmx.cs" Class="ws_otomat_uygulama.vend_sales_jalviro" %>
