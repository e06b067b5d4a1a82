<%@ WebService Language="C#" CodeBehind="WS_BIRINCIL_PROJET.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_projet" %>
