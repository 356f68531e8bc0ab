<%@ Page Language="C#" AutoEventWireup="true" Inherits="management_OpenContact" %>
