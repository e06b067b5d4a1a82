<%@ WebService Language="C#" CodeBehind="ws-birincil-jalviro.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_jalviro" %>
