<%@ WebService Language="C#" CodeBehind="ws_ikincil_veldedex_yeni.asmx.cs" Class="ws_otomat_uygulama.ws_ikincil_veldedex_yeni" %>
