using System;
using System.IO;
using System.Linq;
using System.Text;
using PrineFen.Plugins.Common.LogicRules;
using PrineFen.Plugins.Common.LogicRules.Expressions;
using Xunit;

namespace PrineFen.Tests
{
    public class LogicRulesTests
    {
        private static LogicRuleParser NewParser() => new LogicRuleParser("PrineFen.Plugins.Common.LogicRules", "LogicRules.grm");

        private static ushort[] Compile(string rule)
        {
            var codeGen = new InstructionCodeGen();
            NewParser().Parse(rule).Accept(codeGen);
            // The instruction buffer can be longer than the program, so only the first InstrNum
            // words are kept.
            return codeGen.Instructions.Take(codeGen.InstrNum).ToArray();
        }

        private static string Decompile(ushort[] words)
        {
            var decompiler = new Decompiler();
            decompiler.Decompile(words);
            return decompiler.Formula;
        }

        /// <summary>
        /// Renders a tree as Operation(left,right), Operation(operand) or Type.Index so its shape
        /// can be compared as a string; any other node shows as "?".
        /// </summary>
        private static string Tree(Expression e) => e switch
        {
            BinaryExpression b => $"{b.Operation}({Tree(b.LeftOperand)},{Tree(b.RightOperand)})",
            UnaryExpression u => $"{u.Operation}({Tree(u.Operand)})",
            Variable v => $"{v.Type}.{v.Index}",
            _ => "?"
        };

        [Fact]
        public void RuleCompilesToInstructionWordsAndDecompilesToTextOfTheSameWords()
        {
            var words = Compile("sysGL.1 & !(stVAR.3 ^ cnLT.4) -> memGL.5");

            // action << 11 | data << 6 | index
            Assert.Equal(new ushort[] { 0x0A43, 0x3B84, 0x2000, 0x3041, 0x1145 }, words);
            // 0x0A43 splits into action 1, data 9 and index 3, which the asserts read as
            // MoveToReg, StatusVariable and 3, the stVAR.3 of the rule.
            Assert.Equal(CodeInterpreter.EAction.MoveToReg, (CodeInterpreter.EAction) ((words[0] & (int) CodeInterpreter.EMask.Action) >> (int) CodeInterpreter.EShift.Action));
            Assert.Equal(CodeInterpreter.EData.StatusVariable, (CodeInterpreter.EData) ((words[0] & (int) CodeInterpreter.EMask.Data) >> (int) CodeInterpreter.EShift.Data));
            Assert.Equal(3, words[0] & (int) CodeInterpreter.EMask.Index);

            var text = Decompile(words);
            // The operands of & come back in a different order from the input, so the text
            // differs, yet compiling it gives the same five words.
            Assert.Equal("!(stVAR.3 ^ cnLT.4) & sysGL.1 -> memGL.5", text);
            Assert.Equal(words, Compile(text));
        }

        [Theory]
        [InlineData("(sysER.2 | sysWR.3) & (memPC.4 ^ memCY.6) -> memGL.13", "(sysER.2 | sysWR.3) & (memPC.4 ^ memCY.6) -> memGL.13")]
        [InlineData("!(stFREQ.7 & cnTP.9) | cnST.10 ^ cnJF.11 & cnJA.12 -> memGL.1", "!(stFREQ.7 & cnTP.9) | cnST.10 ^ (cnJF.11 & cnJA.12) -> memGL.1")]
        public void EveryIdentifierAndLocalMemoryComeBackFromTheWords(string rule, string decompiled)
        {
            var words = Compile(rule);

            var text = Decompile(words);
            Assert.Equal(decompiled, text);
            Assert.Equal(words, Compile(text));
        }

        [Theory]
        [InlineData("!sysGL.1 & sysER.2 | sysWR.3", "BitwiseOr(BitwiseAnd(Negation(SysStatusGlobal.1),SysStatusError.2),SysStatusWarning.3)")]
        [InlineData("sysGL.1 | sysER.2 ^ sysWR.3 -> memGL.4", "Assign(BitwiseXor(BitwiseOr(SysStatusGlobal.1,SysStatusError.2),SysStatusWarning.3),MemoryGlobal.4)")]
        public void NegationBindsTighterThanAndWhichBindsTighterThanOrAndXor(string rule, string tree)
        {
            // "!" applies to sysGL.1 alone and & groups before |, while | and ^ share a level and
            // group from the left; the Assign node holds the target as its right operand.
            Assert.Equal(tree, Tree(NewParser().Parse(rule)));
        }

        [Fact]
        public void LocalMemoryIdentifierBuildsAVariableWhereTheGrammarGivesItAText()
        {
            var grammar = new StreamReader(typeof(LogicRuleParser).Assembly.GetManifestResourceStream("PrineFen.Plugins.Common.LogicRules.LogicRules.grm")).ReadToEnd();
            // The edit gives the grammar's localMemory line the text memLOC, after which memLOC.2
            // parses as a MemoryPort variable.
            var parser = new LogicRuleParser(new MemoryStream(Encoding.UTF8.GetBytes(grammar.Replace("\nlocalMemory", "\nlocalMemory = 'memLOC'"))));

            Assert.Equal("Assign(MemoryPort.2,MemoryGlobal.1)", Tree(parser.Parse("memLOC.2 -> memGL.1")));
        }

        [Fact]
        public void SyntaxErrorReturnsNullAndRaisesTheParseErrorEvent()
        {
            var parser = NewParser();
            string unexpected = null;
            parser.SetParseErrorHandler((p, args) => unexpected = args.UnexpectedToken.Text);

            // After & an operand is expected, so "->" is the unexpected token, and Parse returns
            // null instead of throwing.
            Assert.Null(parser.Parse("sysGL.1 & -> memGL.2"));
            Assert.Equal("->", unexpected);
        }

        [Fact]
        public void RuleOfMoreThanThirteenWordsThrowsLongLogicRule()
        {
            string Rule(int terms) => string.Join(" | ", Enumerable.Range(0, terms).Select(i => "sysGL." + i)) + " -> memGL.0";

            // Twelve terms compile to exactly thirteen words, the most accepted; thirteen terms
            // throw.
            Assert.Equal(13, Compile(Rule(12)).Length);
            var error = Assert.Throws<IndexOutOfRangeException>(() => Compile(Rule(13)));
            Assert.Equal("The logic rule is too long.", error.Message);
        }
    }
}
