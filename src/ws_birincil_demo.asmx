<%@ WebService Language="C#" CodeBehind="ws_birincil_demo.cs" Class="ws_otomat_uygulama.ws_birincil_demo" %>
