<%@ WebService Language="C#" CodeBehind="ws_birincil_projet.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_projet" %>
