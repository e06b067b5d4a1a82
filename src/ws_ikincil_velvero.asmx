<%@ WebService Language="C#" CodeBehind="WebForm1.aspx.cs" Class="ws_otomat_uygulama.ws_ikincil_velvero" %>
