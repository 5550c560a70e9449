/*
 * Covers InteractionRule on its own. A rule with a condition and a behaviour with parameters reads
 * back the same after saving to an XML file. Two rules can share a key while differing in one
 * behaviour input. XML with another root, or a rule without a publisher, is refused with
 * FormatException. The Rule helper also builds rules for the repository and library tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interaction;
using Xunit;

namespace Depiction.Tests
{
    public class InteractionRuleTests
    {
        /// <summary>
        /// Builds a rule with a fixed author and description. Subscribers are appended in the order
        /// given; with none, the rule has only a publisher.
        /// </summary>
        internal static InteractionRule Rule(string name, string publisher, params string[] subscribers)
        {
            var rule = new InteractionRule { Name = name, Author = "Tests", Description = "A rule of the tests", Publisher = publisher };
            rule.Subscribers.AddRange(subscribers);
            return rule;
        }

        private static IElementFileParameter Parameter(ElementFileParameterType type, string query)
        {
            return new ElementFileParameter { Type = type, ElementQuery = query };
        }

        [Fact]
        public void ARuleSavedToAFileReadsBackTheSame()
        {
            var rule = Rule("Block roads", "Depiction.Plugin.Flood", "Depiction.Plugin.RoadNetwork", "Depiction.Plugin.RouteRoadNetwork");
            rule.Conditions.Add("IntersectionCondition", new IElementFileParameter[0]);
            rule.Behaviors.Add("DestroyZone", new[] { Parameter(ElementFileParameterType.Publisher, "."),
                                                      Parameter(ElementFileParameterType.Subscriber, "#Elevation.Terrain"),
                                                      Parameter(ElementFileParameterType.Value, "12 m") });
            // A unique name in the temp folder keeps runs apart, and the finally block deletes the
            // file even when an assertion fails.
            var file = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid() + ".xml");
            try
            {
                InteractionRule.SaveRulesToXmlFile(new IInteractionRule[] { rule }, file);
                var read = InteractionRule.LoadRulesFromXmlFile(file).Single();

                Assert.True(read.KeyEquals(rule));
                Assert.True(read.FunctionallyEquals(rule));
                Assert.Equal(rule.Description, read.Description);
                // The order of a behaviour's parameters is kept through the file.
                Assert.Equal(new[] { "Publisher", "Subscriber", "Value" }, read.Behaviors["DestroyZone"].Select(p => p.Type.ToString()));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RulesDifferingInAnInputAreNotFunctionallyEqual()
        {
            var first = Rule("Flood", "Depiction.Plugin.Elevation", "Depiction.Plugin.Flood");
            first.Behaviors.Add("SimpleFlood", new[] { Parameter(ElementFileParameterType.Publisher, ".Terrain") });
            var second = Rule("Flood", "Depiction.Plugin.Elevation", "Depiction.Plugin.Flood");
            second.Behaviors.Add("SimpleFlood", new[] { Parameter(ElementFileParameterType.Subscriber, ".Terrain") });

            // Name, author, publisher and subscribers all match, so the keys are equal. The only
            // difference is the first parameter's type, Publisher against Subscriber, and
            // FunctionallyEquals detects it.
            Assert.True(first.KeyEquals(second));
            Assert.False(first.FunctionallyEquals(second));
        }

        [Fact]
        public void OtherXmlOrARuleWithoutPublisherIsRefused()
        {
            // The first call is refused for its root element "rules". The second has the expected
            // root, but its one rule lacks a publisher.
            Assert.Throws<FormatException>(() => InteractionRule.ReadRules(XElement.Parse("<rules />")));
            Assert.Throws<FormatException>(() => InteractionRule.ReadRules(XElement.Parse(
                "<interactionRules xmlns='http://geodata.example'><interactionRule name='No publisher' /></interactionRules>")));
        }
    }
}
