<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S key file (RF7800SExport): the keys of the networks that hold RF-7800S stations; the export
     encrypts the content of <keys> with the KEK. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:variable name="stations" select="/Plan/Stations/Station[contains(RadioType, 'RF-7800S')]/Name" />
  <xsl:variable name="used" select="/Plan/Networks/Network[Members/Name = $stations]/Preset/KeyName" />
  <xsl:template match="/Plan">
    <radio-keys plan="{Name}">
      <keys>
        <xsl:for-each select="Keys/Key[@name = $used]">
          <key name="{@name}" type="{@type}" effective="{@effective}" expiration="{@expiration}"><xsl:value-of select="normalize-space(.)" /></key>
        </xsl:for-each>
      </keys>
    </radio-keys>
  </xsl:template>
</xsl:stylesheet>
