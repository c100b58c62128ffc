<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S CAM vector: the plan's stations in the order of the station list, one slot each. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/Plan">
    <cam-vector plan="{Name}">
      <xsl:for-each select="Stations/Station">
        <slot index="{position()}" station="{Name}" />
      </xsl:for-each>
    </cam-vector>
  </xsl:template>
</xsl:stylesheet>
