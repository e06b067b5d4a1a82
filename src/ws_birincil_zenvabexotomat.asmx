<%@ WebService Language="C#" CodeBehind="Service1.2.asmx.cs" Class="ws_otomat_uygulama.ws_birincil_zenvabexotomat" %>
