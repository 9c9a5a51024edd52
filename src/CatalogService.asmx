<%@ WebService Language="C#" CodeBehind="CatalogService.asmx.cs" Class="MusicCatalog.Web.CatalogService" %>
