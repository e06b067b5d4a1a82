<%@ WebService Language="C#" CodeBehind="ws_calrirel_.asmx.cs" Class="ws_otomat_uygulama.ws_calrirel" %>
