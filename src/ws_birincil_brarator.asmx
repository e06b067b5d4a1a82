<%@ WebService Language="C#" CodeBehind="ws_ofansiv.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_brarator" %>
