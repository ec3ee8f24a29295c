<?xml version="1.0" encoding="utf-8"?>
<!--
  The scan job's <job>.xsl: the workbook plug-ins apply it to <job>.xml and open the result,
  <job>_workbook.xml, an XML Spreadsheet 2003. One worksheet per well and channel, named
  <AssayResult ID>_ChannelConfig<channel>: row 1 holds the names of the first Item's attributes,
  each further row one Item (spot) with its attribute values (numbers as numbers).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="urn:schemas-microsoft-com:office:spreadsheet"
                xmlns:ss="urn:schemas-microsoft-com:office:spreadsheet">
  <xsl:output method="xml" encoding="utf-8" indent="yes"/>

  <xsl:template match="/">
    <xsl:processing-instruction name="mso-application">progid="Excel.Sheet"</xsl:processing-instruction>
    <Workbook>
      <xsl:for-each select="//AssayResult/*[starts-with(name(), 'ChannelConfig')]">
        <Worksheet ss:Name="{../@ID}_{name()}">
          <Table>
            <Row>
              <xsl:for-each select="Item[1]/@*">
                <Cell><Data ss:Type="String"><xsl:value-of select="name()"/></Data></Cell>
              </xsl:for-each>
            </Row>
            <xsl:for-each select="Item">
              <Row>
                <xsl:for-each select="@*">
                  <Cell>
                    <Data>
                      <xsl:attribute name="ss:Type">
                        <xsl:choose>
                          <xsl:when test="string(number(.)) != 'NaN'">Number</xsl:when>
                          <xsl:otherwise>String</xsl:otherwise>
                        </xsl:choose>
                      </xsl:attribute>
                      <xsl:value-of select="."/>
                    </Data>
                  </Cell>
                </xsl:for-each>
              </Row>
            </xsl:for-each>
          </Table>
        </Worksheet>
      </xsl:for-each>
    </Workbook>
  </xsl:template>
</xsl:stylesheet>
