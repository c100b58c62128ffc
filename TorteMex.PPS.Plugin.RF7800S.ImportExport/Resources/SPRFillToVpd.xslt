<?xml version="1.0" encoding="utf-8"?>
<!-- RF-7800S fill file to plan data (RF7800SImport): the stations and networks of the fill in the plan's XML, which
     the host reads as a loaded plan. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/radio-fill">
    <Plan>
      <Name><xsl:value-of select="@plan" /></Name>
      <Stations>
        <xsl:for-each select="station">
          <Station>
            <Name><xsl:value-of select="@name" /></Name>
            <RadioType><xsl:value-of select="@type" /></RadioType>
            <xsl:copy-of select="*" />
          </Station>
        </xsl:for-each>
      </Stations>
      <Networks>
        <xsl:for-each select="net">
          <Network Waveform="{@waveform}">
            <Name><xsl:value-of select="@name" /></Name>
            <Members>
              <xsl:for-each select="member"><Name><xsl:value-of select="@name" /></Name></xsl:for-each>
            </Members>
            <xsl:copy-of select="Preset" />
          </Network>
        </xsl:for-each>
      </Networks>
    </Plan>
  </xsl:template>
</xsl:stylesheet>
