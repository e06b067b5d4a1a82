<%@ WebService Language="C#" CodeBehind="vend_sales_elnonor.cs" Class="ws_otomat_uygulama.vend_sales_elnonor" %>
