<%@ WebService Language="C#" CodeBehind="ws_birincil_zalnemex.cs" Class="ws_otomat_uygulama.ws_birincil_zalnemex" %>
