<?xml version="1.0" encoding="utf-8"?>
<!-- Cubes part of the documentation: one block per cube of the documentation XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="yes"/>
  <xsl:template match="/">
    <html>
      <body>
        <xsl:for-each select="documentation/cubes/cube">
          <div class="cubes-documentation-level-1">
            <div class="cube-header">
              <span class="subheader-sub"><xsl:value-of select="@name"/></span>
              <span class="subheader-sub"> [cube]</span>
            </div>
            <div class="cubes-documentation">
              <div class="cell-large-text" style="color:gray"><xsl:value-of select="@description"/></div>
              <table>
                <tr class="information-row">
                  <td class="header-cell">Measure group</td>
                  <td class="header-cell"># of Measures</td>
                </tr>
                <xsl:for-each select="measuregroups/measuregroup">
                  <tr>
                    <td class="left-cell"><xsl:value-of select="@name"/></td>
                    <td class="right-cell"><xsl:value-of select="count(measure)"/></td>
                  </tr>
                </xsl:for-each>
              </table>
              <table>
                <tr class="information-row">
                  <td class="header-cell">Dimension</td>
                  <td class="header-cell">Description</td>
                </tr>
                <xsl:for-each select="dimensions/dimension">
                  <tr>
                    <td class="left-cell"><xsl:value-of select="@name"/></td>
                    <td class="right-cell"><xsl:value-of select="@description"/></td>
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
