/*
 * Defines two NLog configuration items for formatting a WPF rich text log view: row rules, which
 * apply when a condition expression evaluates to true for a log event, and word rules, which match
 * text through a regular expression built lazily from either a raw pattern or escaped literal
 * text. Both carry a font colour, a background colour, a font style and a font weight, with
 * colours held as strings that default to "Empty". A consumer checks row rules per event through
 * CheckCondition and uses CompiledRegex from word rules to find the spans to format.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using NLog.Conditions;
using NLog.Config;

namespace PrineFen.Helper
{
    /// <summary>
    /// Строчные правила для WpfRichTextBox.
    /// </summary>
    [NLogConfigurationItem]
    public class WpfRichTextBoxRowColoringRule
    {
        /// <summary>
        /// Shared instance built by the parameterless constructor, so it has no condition and both
        /// colours set to "Empty".
        /// </summary>
        public static WpfRichTextBoxRowColoringRule Default { get; } = new WpfRichTextBoxRowColoringRule();

        /// <summary>
        /// Chains to the full constructor with a null condition, "Empty" colours and normal style
        /// and weight.
        /// </summary>
        public WpfRichTextBoxRowColoringRule() : this(null, "Empty", "Empty", FontStyles.Normal, FontWeights.Normal)
        {
        }

        /// <summary>
        /// The string condition is assigned to a ConditionExpression property, relying on NLog's
        /// implicit conversion from string.
        /// </summary>
        public WpfRichTextBoxRowColoringRule(string condition, string fontColor, string backColor, FontStyle fontStyle,
            FontWeight fontWeight)
        {
            Condition = condition;
            FontColor = fontColor;
            BackgroundColor = backColor;
            Style = fontStyle;
            Weight = fontWeight;
        }

        /// <summary>
        /// Same as the full constructor with FontStyles.Normal and FontWeights.Normal.
        /// </summary>
        public WpfRichTextBoxRowColoringRule(string condition, string fontColor, string backColor)
        {
            Condition = condition;
            FontColor = fontColor;
            BackgroundColor = backColor;
            Style = FontStyles.Normal;
            Weight = FontWeights.Normal;
        }

        /// <summary>
        /// Условие выполнения правила.
        /// </summary>
        [RequiredParameter]
        public ConditionExpression Condition { get; set; }
        /// <summary>
        /// Цвет текста.
        /// </summary>
        [DefaultValue("Empty")]
        public string FontColor { get; set; }

        /// <summary>
        /// Цвет фона.
        /// </summary>
        [DefaultValue("Empty")]
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Стиль шрифта.
        /// </summary>
        public FontStyle Style { get; set; }
        /// <summary>
        /// Жирность текста.
        /// </summary>
        public FontWeight Weight { get; set; }

        /// <summary>
        /// Проверяет условие выполнения правила.
        /// </summary>
        /// <returns> True - условие выполнено, false - условие не выполнено. </returns>
        public bool CheckCondition(NLog.LogEventInfo logEvent)
        {
            // Evaluate returns an object, so the rule holds only when the result is a boxed true;
            // false, null or any non-boolean result counts as not met.
            return (true.Equals(Condition.Evaluate(logEvent)));
        }
    }

    /// <summary>
    /// Словные правила для WpfRichTextBox.
    /// </summary>
    [NLogConfigurationItem]
    public class WpfRichTextBoxWordColoringRule
    {
        /// <summary>
        /// Sets only the colours; unlike the other constructors, Style and Weight are not assigned
        /// here.
        /// </summary>
        public WpfRichTextBoxWordColoringRule()
        {
            FontColor = "Empty";
            BackgroundColor = "Empty";
        }

        public WpfRichTextBoxWordColoringRule(string text, string fontColor, string backgroundColor)
        {
            Text = text;
            FontColor = fontColor;
            BackgroundColor = backgroundColor;
            Style = FontStyles.Normal;
            Weight = FontWeights.Normal;
        }

        public WpfRichTextBoxWordColoringRule(string text, string textColor, string backgroundColor, FontStyle fontStyle,
            FontWeight fontWeight)
        {
            Text = text;
            FontColor = textColor;
            BackgroundColor = backgroundColor;
            Style = fontStyle;
            Weight = fontWeight;
        }

        /// <summary>
        /// Регулярное выражение для отсеивания.
        /// </summary>
        public string Regex { get; set; }
        /// <summary>
        /// Текст для отсеивания. Прописывается, если Regex не указано.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Отсеивание только слов, разделенных тайлами. (Игнорируются выражения Text*, *Text, *Text*).
        /// </summary>
        [DefaultValue(false)]
        public bool WholeWords { get; set; }
        /// <summary>
        /// Игнорирование регистра отсеиваемых слов.
        /// </summary>
        [DefaultValue(false)]
        public bool IgnoreCase { get; set; }
        /// <summary>
        /// Стиль шрифта.
        /// </summary>
        public FontStyle Style { get; set; }
        /// <summary>
        /// Жирность шрифта.
        /// </summary>
        public FontWeight Weight { get; set; }

        /// <summary>
        /// Cache for CompiledRegex, built on first access; later changes to Regex, Text, WholeWords
        /// or IgnoreCase do not rebuild it.
        /// </summary>
        private Regex compiledRegex;

        /// <summary>
        /// Скомпилированное регулярное выражение.
        /// </summary>
        public Regex CompiledRegex
        {
            get
            {
                if (compiledRegex == null)
                {
                    // Regex takes precedence, and Text is used only when Regex is null.
                    string pattern = Regex;
                    if (pattern == null && Text != null)
                    {
                        // Escaping makes Text match literally, for example "a.b" becomes "a\.b",
                        // so the dot is not a wildcard.
                        pattern = System.Text.RegularExpressions.Regex.Escape(Text); // Экранирование строки 
                        if (WholeWords) // Выделение основ слов
                        {
                            // With word boundaries "a\.b" becomes "\ba\.b\b", which matches "a.b"
                            // on its own but not inside "xa.bx".
                            pattern = @"\b" + pattern + @"\b";
                        }
                    }

                    // Compiled makes the first build slower in exchange for faster repeated
                    // matching over log lines.
                    RegexOptions options = RegexOptions.Compiled;
                    if (IgnoreCase)
                    {
                        options |= RegexOptions.IgnoreCase;
                    }
                    // With both Regex and Text null the pattern is null and the Regex constructor
                    // throws, leaving the cache empty so the next access tries again.
                    compiledRegex = new Regex(pattern, options);
                }

                return compiledRegex;
            }
        }

        /// <summary>
        /// Цвет текста.
        /// </summary>
        [DefaultValue("Empty")]
        public string FontColor { get; set; }
        /// <summary>
        /// Цвет фона.
        /// </summary>
        [DefaultValue("Empty")]
        public string BackgroundColor { get; set; }
    }
}
