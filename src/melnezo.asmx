<%@ WebService Language="C#" CodeBehind="melnezo.asmx.cs" Class="ws_otomat_uygulama.melnezo" %>
