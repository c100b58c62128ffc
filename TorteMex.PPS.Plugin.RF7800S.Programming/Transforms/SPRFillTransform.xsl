<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S fill file: the networks whose members hold the station the radio is programmed as
     (/Plan/RoleID), each with its preset's frequencies (PrimaryFrequency, or TxFrequency/RxFrequency) and the tag
     of its key (Preset/KeyName). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/Plan">
    <radio-fill plan="{Name}">
      <xsl:for-each select="Networks/Network[Members/Name = current()/RoleID]">
        <xsl:variable name="keyName" select="normalize-space(Preset/KeyName)" />
        <net name="{Name}" waveform="{@Waveform}">
          <xsl:if test="$keyName != ''">
            <key tag="{/Plan/Keys/Key[@name = $keyName]/@tag}" />
          </xsl:if>
          <freq>
            <xsl:for-each select="Preset/PrimaryFrequency">
              <primary freq="{.}" />
            </xsl:for-each>
            <xsl:for-each select="Preset/RxFrequency">
              <rx freq="{.}" />
            </xsl:for-each>
            <xsl:for-each select="Preset/TxFrequency">
              <tx freq="{.}" />
            </xsl:for-each>
          </freq>
        </net>
      </xsl:for-each>
    </radio-fill>
  </xsl:template>
</xsl:stylesheet>
