<%@ WebService Language="C#" CodeBehind="remoteService.asmx.cs" Class="ws_otomat_uygulama.remoteService" %>
