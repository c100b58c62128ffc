<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S fill file (RF7800SExport): the plan's RF-7800S stations and the networks that hold them, each
     with its settings as the plan writes them, so that SPRFillToVpd.xslt reads the same plan back. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:variable name="stations" select="/Plan/Stations/Station[contains(RadioType, 'RF-7800S')]" />
  <xsl:template match="/Plan">
    <radio-fill plan="{Name}">
      <xsl:for-each select="$stations">
        <station name="{Name}" type="{RadioType}">
          <xsl:copy-of select="*[not(self::Name or self::RadioType)]" />
        </station>
      </xsl:for-each>
      <xsl:for-each select="Networks/Network[Members/Name = $stations/Name]">
        <net name="{Name}" waveform="{@Waveform}" key="{normalize-space(Preset/KeyName)}">
          <xsl:for-each select="Members/Name[. = $stations/Name]">
            <member name="{.}" />
          </xsl:for-each>
          <xsl:copy-of select="Preset" />
        </net>
      </xsl:for-each>
    </radio-fill>
  </xsl:template>
</xsl:stylesheet>
