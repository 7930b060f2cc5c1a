<?xml version="1.0" encoding="utf-8"?>
<!-- Measures part of the documentation: the measures and calculations of each cube of the documentation XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="yes"/>
  <xsl:template match="/">
    <html>
      <body>
        <xsl:for-each select="documentation/cubes/cube">
          <div class="cubes-documentation-level-1">
            <div class="cube-header">
              <span class="subheader-sub"><xsl:value-of select="@name"/></span>
            </div>
            <div class="child-items-toolbar">
              <span class="cell-small-text"># of Measures: <xsl:value-of select="count(measuregroups/measuregroup/measure) + count(calculations/calculation)"/></span>
            </div>
            <div class="cubes-documentation">
              <table>
                <tr class="information-row">
                  <td class="header-cell">Measure</td>
                  <td class="header-cell">Description</td>
                  <td class="header-cell">Measure group</td>
                  <td class="header-cell">Display folder</td>
                  <td class="header-cell">Aggregation</td>
                  <td class="header-cell">Source</td>
                </tr>
                <xsl:for-each select="measuregroups/measuregroup/measure">
                  <tr>
                    <td class="left-cell"><xsl:value-of select="@name"/></td>
                    <td class="left-cell"><xsl:value-of select="@description"/></td>
                    <td class="left-cell"><xsl:value-of select="../@name"/></td>
                    <td class="left-cell"><xsl:value-of select="@displayfolder"/></td>
                    <td class="left-cell"><xsl:value-of select="@aggregation"/></td>
                    <td class="right-cell">
                      <xsl:if test="@sourcetable != ''"><xsl:value-of select="@sourcetable"/>.</xsl:if>
                      <xsl:value-of select="@sourcecolumn"/>
                    </td>
                  </tr>
                </xsl:for-each>
                <xsl:for-each select="calculations/calculation">
                  <tr>
                    <td class="left-cell"><xsl:value-of select="@name"/></td>
                    <td class="left-cell"><xsl:value-of select="@description"/></td>
                    <td class="left-cell"></td>
                    <td class="left-cell"><xsl:value-of select="@displayfolder"/></td>
                    <td class="left-cell">Calculation</td>
                    <td class="right-cell"><xsl:value-of select="@expression"/></td>
                  </tr>
                </xsl:for-each>
              </table>
            </div>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
