<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S fill file: the nets of the station the radio is programmed as (/Plan/RoleID). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:key name="network" match="/Plan/Networks/Network" use="@name" />
  <xsl:template match="/Plan">
    <radio-fill plan="{Name}">
      <xsl:for-each select="Stations/Station[Name = current()/RoleID]/Networks/Network">
        <xsl:variable name="net" select="key('network', .)" />
        <net name="{$net/@name}">
          <band width="{$net/Bandwidth}" />
          <freq>
            <primary freq="{$net/Frequency}" />
          </freq>
          <power level="{$net/Power}" />
          <xsl:if test="$net/Key">
            <key tag="{/Plan/Keys/Key[@name = $net/Key]/@tag}" />
          </xsl:if>
        </net>
      </xsl:for-each>
    </radio-fill>
  </xsl:template>
</xsl:stylesheet>
