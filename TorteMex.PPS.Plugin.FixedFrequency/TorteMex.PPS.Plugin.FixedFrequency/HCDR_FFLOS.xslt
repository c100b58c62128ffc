<?xml version="1.0" encoding="utf-8"?>
<!-- Fixed Frequency/LOS networks of a plan (Network elements holding the waveform's Preset) as the nets of an
     RF-7800M radio (GetTransform: RF-7800M-MP, RF-7800M-HH) -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/">
    <FixedFrequencyNets>
      <xsl:for-each select="//Network[Preset/@PresetType='Fixed Frequency/LOS']">
        <Net Number="{position()}">
          <Name><xsl:value-of select="Name" /></Name>
          <TxFrequency><xsl:value-of select="Preset/TxFrequency" /></TxFrequency>
          <RxFrequency><xsl:value-of select="Preset/RxFrequency" /></RxFrequency>
          <CryptoAlgorithm><xsl:value-of select="Preset/CryptoAlgorithm" /></CryptoAlgorithm>
          <KeyName><xsl:value-of select="Preset/KeyName" /></KeyName>
        </Net>
      </xsl:for-each>
    </FixedFrequencyNets>
  </xsl:template>
</xsl:stylesheet>
