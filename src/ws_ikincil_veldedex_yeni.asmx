<%@ WebService Language="C#" CodeBehind="WebServiceikincil_veldedex.asmx.cs" Class="ws_otomat_uygulama.ws_ikincil_veldedex_yeni" %>
