<%@ WebService Language="C#" CodeBehind="web1servis.asmx.cs" Class="ws_otomat_uygulama.web1servis" %>
