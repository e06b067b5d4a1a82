<%@ WebService Language="C#" CodeBehind="ws_birincil_veldedex_yeni.cs" Class="ws_otomat_uygulama.ws_birincil_veldedex_yeni" %>
