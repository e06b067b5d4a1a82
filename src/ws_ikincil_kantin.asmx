<%@ WebService Language="C#" CodeBehind="ws_ikincil_kantin.asmx.cs" Class="ws_otomat_uygulama.ws_ikincil_kantin" %>
