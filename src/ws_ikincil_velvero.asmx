<%@ WebService Language="C#" CodeBehind="ws_ikincil_velvero.asmx.cs" Class="ws_otomat_uygulama.ws_ikincil_velvero" %>
