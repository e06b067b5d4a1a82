<%@ WebService Language="C#" CodeBehind="Ws-birincil-zalvera.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_zalvera" %>
