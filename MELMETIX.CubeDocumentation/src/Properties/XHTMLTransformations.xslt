<?xml version="1.0" encoding="utf-8"?>
<!-- Transformations part of the documentation: the column transfers of each table of the documentation XML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="yes"/>
  <xsl:template match="/">
    <html>
      <body>
        <xsl:for-each select="documentation/transformations/transformation">
          <div class="cubes-documentation-level-1">
            <div class="cube-header">
              <span class="subheader-sub"><xsl:value-of select="@targettable"/>,</span>
              <span class="cube-folder-name"><xsl:value-of select="@sourcetable"/></span>
            </div>
            <div class="child-items-toolbar">
              <span class="cell-small-text"># of columns selected: <xsl:value-of select="count(transfer)"/></span>
            </div>
            <div class="cubes-documentation">
              <table>
                <tr class="information-row">
                  <td class="header-cell">Source column</td>
                  <td class="header-cell">Target column</td>
                </tr>
                <xsl:for-each select="transfer">
                  <tr>
                    <td class="left-cell"><xsl:value-of select="@source"/></td>
                    <td class="right-cell"><xsl:value-of select="@target"/></td>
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
