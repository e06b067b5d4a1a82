<%@ WebService Language="C#" CodeBehind="ws_birincil_privanix.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_privanix" %>
