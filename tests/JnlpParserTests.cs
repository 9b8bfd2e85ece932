/*
 * Checks JnlpParser against a JNLP with two jars and three properties: the first jar href is
 * chosen, the Java command line is built with quoting, and non-XML input raises XmlException.
 */
using System.Xml;
using Xunit;

namespace WebToolStarter.Tests
{
    public class JnlpParserTests
    {
        const string Jnlp = @"<?xml version=""1.0""?>
<jnlp>
  <resources>
    <jar href=""lib/tool.jar""/>
    <jar href=""other.jar""/>
    <property name=""jnlp.IP ADDRESS"" value=""0.0.0.0""/>
    <property name=""jnlp.title"" value=""say &quot;hi&quot; there""/>
    <property name=""jnlp.dir"" value=""C:\data\""/>
  </resources>
  <application-desc main-class=""com.example.Main"">
    <argument>room 42</argument>
  </application-desc>
</jnlp>";

        [Fact]
        public void GetJarFileName_TakesFirstJarHref()
        {
            Assert.Equal("lib/tool.jar", JnlpParser.GetJarFileName(Jnlp));
        }

        [Fact]
        public void CreateParameter_BuildsQuotedJavaCommandLine()
        {
            Assert.Equal(
                @" -D""jnlp.IP ADDRESS""=""10.1.2.3"" -D""jnlp.title""=""say \""hi\"" there"" -D""jnlp.dir""=""C:\data\\"""
                + @" -cp ""jar\tool_1.jar"" ""com.example.Main"" ""room 42""",
                JnlpParser.CreateParameter(Jnlp, @"jar\tool_1.jar", "10.1.2.3"));
        }

        [Fact]
        public void NotXml_ThrowsXmlException()
        {
            Assert.Throws<XmlException>(() => JnlpParser.GetJarFileName("<html>not a jnlp"));
        }
    }
}
