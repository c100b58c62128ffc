<?xml version="1.0" encoding="utf-8"?>
<!-- Fixed Frequency/LOS networks of a plan (Network elements holding the waveform's Preset) as the channels of a
     Falcon III radio (GetTransform: AN/PRC-117G, AN/PRC-152(A), RF-310M-HH, RF-340M-MP) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/">
    <FixedFrequencyChannels>
      <xsl:for-each select="//Network[Preset/@PresetType='Fixed Frequency/LOS']">
        <Channel Number="{position()}">
          <Name><xsl:value-of select="Name" /></Name>
          <TxFrequency><xsl:value-of select="Preset/TxFrequency" /></TxFrequency>
          <RxFrequency><xsl:value-of select="Preset/RxFrequency" /></RxFrequency>
          <CryptoMode><xsl:value-of select="Preset/CryptoMode" /></CryptoMode>
          <Key><xsl:value-of select="Preset/KeyName" /></Key>
        </Channel>
      </xsl:for-each>
    </FixedFrequencyChannels>
  </xsl:template>
</xsl:stylesheet>
