<%@ WebService Language="C#" CodeBehind="venDService.asmx.cs" Class="ws_otomat_uygulama.venDService" %>
