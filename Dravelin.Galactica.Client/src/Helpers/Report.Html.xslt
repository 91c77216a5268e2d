<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the XML that ReportsHelper.SaveResult writes into an HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
    <xsl:output method="html" encoding="utf-8" indent="yes"/>

    <xsl:template match="/OptimizationReports">
        <html>
            <head>
                <title>Optimization report</title>
                <style type="text/css">
                    body { font-family: Tahoma, Verdana, sans-serif; font-size: 10pt; }
                    h1 { font-size: 14pt; }
                    h2 { font-size: 12pt; margin-top: 24px; border-bottom: 1px solid #888; }
                    h3 { font-size: 10pt; }
                    table { border-collapse: collapse; }
                    th, td { border: 1px solid #aaa; padding: 2px 6px; vertical-align: top; }
                    th { background: #e8e8e8; text-align: left; }
                    td.size { text-align: right; }
                    .failed { color: #b00000; }
                </style>
            </head>
            <body>
                <h1>Optimization report</h1>
                <p>Created <xsl:value-of select="@created"/></p>
                <xsl:apply-templates select="Machine"/>
            </body>
        </html>
    </xsl:template>

    <xsl:template match="Machine">
        <h2><xsl:call-template name="machine-name"/></h2>
        <p>
            Project: <xsl:value-of select="@project"/><br/>
            Configuration file: <xsl:value-of select="@configFile"/>
        </p>
        <xsl:apply-templates select="Run"/>
    </xsl:template>

    <xsl:template match="Run">
        <h3>
            <xsl:value-of select="@start"/> - <xsl:value-of select="@end"/>:
            <span>
                <xsl:if test="@resultCode != 0"><xsl:attribute name="class">failed</xsl:attribute></xsl:if>
                <xsl:value-of select="@result"/>
            </span>
        </h3>
        <xsl:if test="VirtualDisk">
            <table>
                <tr>
                    <th>Virtual disk</th>
                    <th>Initial size, bytes</th>
                    <th>Result size, bytes</th>
                    <th>Saved, bytes</th>
                    <th>Result</th>
                    <th>Volumes</th>
                    <th>Operating systems</th>
                </tr>
                <xsl:apply-templates select="VirtualDisk"/>
            </table>
        </xsl:if>
    </xsl:template>

    <xsl:template match="VirtualDisk">
        <tr>
            <td><xsl:value-of select="@path"/></td>
            <td class="size"><xsl:value-of select="format-number(@initialSize, '#,##0')"/></td>
            <td class="size"><xsl:value-of select="format-number(@resultSize, '#,##0')"/></td>
            <td class="size"><xsl:value-of select="format-number(@initialSize - @resultSize, '#,##0')"/></td>
            <td>
                <xsl:if test="@result &gt; 1"><xsl:attribute name="class">failed</xsl:attribute></xsl:if>
                <xsl:call-template name="result-text"/>
            </td>
            <td>
                <xsl:for-each select="Volume">
                    <xsl:value-of select="@letter"/>: <xsl:call-template name="os-name"><xsl:with-param name="type" select="@osType"/></xsl:call-template>
                    <xsl:if test="position() != last()"><br/></xsl:if>
                </xsl:for-each>
            </td>
            <td>
                <xsl:for-each select="OS">
                    <xsl:call-template name="os-name"><xsl:with-param name="type" select="@type"/></xsl:call-template>
                    <xsl:if test="@volume != ''"> (drive <xsl:value-of select="@volume"/>:)</xsl:if>:
                    <xsl:call-template name="result-text"/>
                    <xsl:if test="position() != last()"><br/></xsl:if>
                </xsl:for-each>
            </td>
        </tr>
    </xsl:template>

    <!-- The machine's name, or its ids when the server no longer has it. -->
    <xsl:template name="machine-name">
        <xsl:choose>
            <xsl:when test="@name != ''"><xsl:value-of select="@name"/></xsl:when>
            <xsl:otherwise>Machine <xsl:value-of select="concat(@projectId, '/', @repositoryId, '/', @machineId)"/> (removed)</xsl:otherwise>
        </xsl:choose>
    </xsl:template>

    <!-- Result code of a disk or an operating system: 0 not optimized, 1 optimized, more an error. -->
    <xsl:template name="result-text">
        <xsl:choose>
            <xsl:when test="@result = 0">Not optimized</xsl:when>
            <xsl:when test="@result = 1">Optimized</xsl:when>
            <xsl:otherwise>Failed (error <xsl:value-of select="@result"/>)</xsl:otherwise>
        </xsl:choose>
    </xsl:template>

    <xsl:template name="os-name">
        <xsl:param name="type"/>
        <xsl:choose>
            <xsl:when test="$type = 1">Windows 2000</xsl:when>
            <xsl:when test="$type = 2">Windows XP</xsl:when>
            <xsl:when test="$type = 4">Windows Server 2003</xsl:when>
            <xsl:when test="$type = 8">Windows Vista</xsl:when>
            <xsl:otherwise>Unknown operating system</xsl:otherwise>
        </xsl:choose>
    </xsl:template>
</xsl:stylesheet>
