<%@ WebService Language="C#" CodeBehind="ws_calrirel.asmx.cs" Class="ws_otomat_uygulama.ws_calrirel" %>
