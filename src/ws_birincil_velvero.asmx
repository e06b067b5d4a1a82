<%@ WebService Language="C#" CodeBehind="Service3.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_velvero" %>
