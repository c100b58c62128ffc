<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S keys file: the plan's keys, each by its tag. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/Plan">
    <radio-keys plan="{Name}">
      <xsl:for-each select="Keys/Key">
        <key name="{@name}" tag="{@tag}"><xsl:value-of select="normalize-space(.)" /></key>
      </xsl:for-each>
    </radio-keys>
  </xsl:template>
</xsl:stylesheet>
