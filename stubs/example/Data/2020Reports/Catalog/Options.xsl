<?xml version="1.0" encoding="utf-8"?>
<!-- Lays out the options dialog: one Field per option, XPath naming its node. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="GetData"/>
  <xsl:template match="/">
    <Fields>
      <Field XPath="ReportOptions/Options/General/Title" Caption="Title ({count($GetData//Catalog/Item)} items)"/>
      <Field XPath="ReportOptions/Options/General/Units" Caption="Units"/>
      <Field XPath="ReportOptions/Options/Customer" Caption="Customer"/>
    </Fields>
  </xsl:template>
</xsl:stylesheet>
