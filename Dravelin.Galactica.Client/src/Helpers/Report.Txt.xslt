<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the XML that ReportsHelper.SaveResult writes into plain text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
    <xsl:output method="text" encoding="utf-8"/>

    <xsl:variable name="nl" select="'&#10;'"/>

    <xsl:template match="/OptimizationReports">
        <xsl:value-of select="concat('Optimization report, created ', @created, $nl)"/>
        <xsl:apply-templates select="Machine"/>
    </xsl:template>

    <xsl:template match="Machine">
        <xsl:value-of select="$nl"/>
        <xsl:text>Machine: </xsl:text>
        <xsl:choose>
            <xsl:when test="@name != ''"><xsl:value-of select="@name"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="concat(@projectId, '/', @repositoryId, '/', @machineId, ' (removed)')"/></xsl:otherwise>
        </xsl:choose>
        <xsl:value-of select="concat($nl, 'Project: ', @project, $nl, 'Configuration file: ', @configFile, $nl)"/>
        <xsl:apply-templates select="Run"/>
    </xsl:template>

    <xsl:template match="Run">
        <xsl:value-of select="concat('  ', @start, ' - ', @end, ': ', @result, $nl)"/>
        <xsl:apply-templates select="VirtualDisk"/>
    </xsl:template>

    <xsl:template match="VirtualDisk">
        <xsl:value-of select="concat('    Virtual disk ', @path, ': ')"/>
        <xsl:call-template name="result-text"/>
        <xsl:value-of select="concat(', ', format-number(@initialSize, '#,##0'), ' -&gt; ', format-number(@resultSize, '#,##0'),
                                     ' bytes (saved ', format-number(@initialSize - @resultSize, '#,##0'), ')', $nl)"/>
        <xsl:for-each select="Volume">
            <xsl:value-of select="concat('      Volume ', @letter, ': ')"/>
            <xsl:call-template name="os-name"><xsl:with-param name="type" select="@osType"/></xsl:call-template>
            <xsl:value-of select="$nl"/>
        </xsl:for-each>
        <xsl:for-each select="OS">
            <xsl:text>      </xsl:text>
            <xsl:call-template name="os-name"><xsl:with-param name="type" select="@type"/></xsl:call-template>
            <xsl:if test="@volume != ''"><xsl:value-of select="concat(' (drive ', @volume, ':)')"/></xsl:if>
            <xsl:text>: </xsl:text>
            <xsl:call-template name="result-text"/>
            <xsl:value-of select="$nl"/>
        </xsl:for-each>
    </xsl:template>

    <!-- Result code of a disk or an operating system: 0 not optimized, 1 optimized, more an error. -->
    <xsl:template name="result-text">
        <xsl:choose>
            <xsl:when test="@result = 0">Not optimized</xsl:when>
            <xsl:when test="@result = 1">Optimized</xsl:when>
            <xsl:otherwise><xsl:value-of select="concat('Failed (error ', @result, ')')"/></xsl:otherwise>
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
