<%@ WebService Language="C#" CodeBehind="ws_birincil_pelletra.cs" Class="ws_otomat_uygulama.ws_birincil_pelletra" %>
