<%@ WebService Language="C#" CodeBehind="WebService1.asmx.cs" Class="ws_otomat_uygulama.WebService1" %>
