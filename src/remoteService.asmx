<%@ WebService Language="C#" CodeBehind="remote_service.cs.cs" Class="ws_otomat_uygulama.remoteService" %>
