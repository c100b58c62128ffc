<?xml version="1.0" encoding="utf-8"?>
<!-- Plan to RF-7800S role file: the role the programming engine adds to the plan (RoleID, ConfigID,
     RoleDescription) and the echelon of that station (its role/echelon/@id). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/Plan">
    <role>
      <description text="{RoleDescription}" />
      <id name="{RoleID}" />
      <echelon id="{Stations/Station[Name = current()/RoleID]/role/echelon/@id}" />
      <config-id name="{ConfigID}" />
    </role>
  </xsl:template>
</xsl:stylesheet>
