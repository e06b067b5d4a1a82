<%@ WebService Language="C#" CodeBehind="uyelik.cs" Class="ws_otomat_uygulama.uyelik" %>
