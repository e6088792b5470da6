// This is a stand-in for DevExpress.Data.Filtering written for WINAPP from how the project calls it;
// it is not the vendor's code. It covers a small criteria language: parsing, building and evaluation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DevExpress.Data.Filtering
{
    // Thrown when a criteria text cannot be parsed; the message names the position and the token.
    public class CriteriaParserException : Exception
    {
        public CriteriaParserException(string message) : base(message) { }
    }

    /// <summary>
    /// This stub has only six comparison types; the DevExpress enum also has Like and the
    /// arithmetic and bitwise operators, so criteria that use them cannot be built or parsed here.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

    public enum GroupOperatorType { And, Or }

    /// <summary>
    /// DevExpress also has BitwiseNot, Plus and Minus in this enum; this stub knows only Not and
    /// IsNull, so negated numbers are written as literals such as -5 and never as an operator.
    /// </summary>
    public enum UnaryOperatorType { Not, IsNull }

    public abstract class CriteriaOperator
    {
        // Null, empty or whitespace text gives null; '?' placeholders take the parameters in order.
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(criteria)) return null;
            // Parse(text, null) hands over a null array: read it as one null parameter.
            return new CriteriaParser(criteria, parameters ?? new object[] { null }).ParseAll();
        }

        public abstract object Evaluate(object target);

        public bool Fit(object target) => Evaluate(target) is bool result && result;
    }

    // A property of the target, or a dotted path of properties; a null on the way gives null.
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException("The property name is empty.", nameof(propertyName));
            PropertyName = propertyName.Trim();
        }

        public string PropertyName { get; }

        public override object Evaluate(object target)
        {
            object current = target;
            foreach (string step in PropertyName.Split('.'))
            {
                if (CriteriaValues.IsNull(current)) return null;
                current = FindProperty(current.GetType(), step.Trim()).GetValue(current, null);
            }
            return current;
        }

        public override string ToString() => "[" + PropertyName + "]";

        // The public instance property of that name (walking base types), else a non-public one.
        private static PropertyInfo FindProperty(Type type, string name)
        {
            foreach (BindingFlags visibility in new[] { BindingFlags.Public, BindingFlags.NonPublic })
            {
                for (Type current = type; current != null; current = current.BaseType)
                {
                    PropertyInfo found = current.GetProperties(visibility | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                    if (found != null) return found;
                }
            }
            throw new InvalidOperationException(
                "The property '" + name + "' does not exist on type '" + type.FullName + "'.");
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value) { Value = value; }

        public object Value { get; }

        public override object Evaluate(object target) => Value;

        public override string ToString() => CriteriaValues.Format(Value);
    }

    public class BinaryOperator : CriteriaOperator
    {
        private static readonly string[] Symbols = { "=", "<>", ">", "<", "<=", ">=" };

        public BinaryOperator(string propertyName, object value)
            : this(propertyName, value, BinaryOperatorType.Equal) { }

        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
            : this(new OperandProperty(propertyName), new OperandValue(value), type) { }

        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type)
        {
            LeftOperand = left ?? throw new ArgumentNullException(nameof(left));
            RightOperand = right ?? throw new ArgumentNullException(nameof(right));
            OperatorType = type;
        }

        public BinaryOperatorType OperatorType { get; }
        public CriteriaOperator LeftOperand { get; }
        public CriteriaOperator RightOperand { get; }

        public override object Evaluate(object target) =>
            CriteriaValues.Compare(LeftOperand.Evaluate(target), RightOperand.Evaluate(target), OperatorType);

        public override string ToString() =>
            CriteriaValues.Wrap(LeftOperand) + " " + Symbols[(int)OperatorType] + " " + CriteriaValues.Wrap(RightOperand);
    }

    // And / Or over any number of operands (null operands are skipped); evaluation short-circuits.
    public class GroupOperator : CriteriaOperator
    {
        private readonly GroupOperatorType type;
        private readonly CriteriaOperator[] operands;

        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            this.type = type;
            this.operands = (operands ?? new CriteriaOperator[0]).Where(o => o != null).ToArray();
        }

        public override object Evaluate(object target)
        {
            bool isAnd = type == GroupOperatorType.And;
            foreach (CriteriaOperator operand in operands)
            {
                if (CriteriaValues.ToBool(operand.Evaluate(target), type.ToString()) != isAnd) return !isAnd;
            }
            return isAnd;
        }

        public override string ToString() => operands.Length == 0
            ? (type == GroupOperatorType.And ? "True" : "False")
            : string.Join(" " + type + " ", operands.Select(CriteriaValues.Wrap));
    }

    // Not (of a bool; null stays null) or Is Null.
    public class UnaryOperator : CriteriaOperator
    {
        private readonly UnaryOperatorType type;
        private readonly CriteriaOperator operand;

        public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand)
        {
            this.type = type;
            this.operand = operand ?? throw new ArgumentNullException(nameof(operand));
        }

        public override object Evaluate(object target)
        {
            object value = operand.Evaluate(target);
            if (type == UnaryOperatorType.IsNull) return CriteriaValues.IsNull(value);
            if (CriteriaValues.IsNull(value)) return null;
            if (value is bool flag) return !flag;
            throw new InvalidOperationException("Not expects a boolean operand, got " + value.GetType().Name + ".");
        }

        public override string ToString() => type == UnaryOperatorType.IsNull
            ? CriteriaValues.Wrap(operand) + " Is Null"
            : "Not " + CriteriaValues.Wrap(operand);
    }

    // Contains, StartsWith or EndsWith: case-sensitive ordinal; a null operand gives false.
    public class FunctionOperator : CriteriaOperator
    {
        /// <summary>
        /// The stub knows only these three functions, plus IsNull, which the parser turns into Is
        /// Null. The DevExpress criteria language has many more, such as Len, Upper and Iif, and
        /// any other name fails here with an unknown-function error.
        /// </summary>
        internal static readonly string[] Names = { "Contains", "StartsWith", "EndsWith" };
        private readonly string name;
        private readonly CriteriaOperator[] operands;

        public FunctionOperator(string name, params CriteriaOperator[] operands)
        {
            this.name = Names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Unknown function '" + name + "'.", nameof(name));
            if (operands == null || operands.Length != 2 || operands.Contains(null))
                throw new ArgumentException(this.name + " takes two operands.", nameof(operands));
            this.operands = operands.ToArray();
        }

        public override object Evaluate(object target)
        {
            string text = CriteriaValues.AsText(operands[0].Evaluate(target));
            string part = CriteriaValues.AsText(operands[1].Evaluate(target));
            if (text == null || part == null) return false;
            if (name == "Contains") return text.IndexOf(part, StringComparison.Ordinal) >= 0;
            if (name == "StartsWith") return text.StartsWith(part, StringComparison.Ordinal);
            return text.EndsWith(part, StringComparison.Ordinal);
        }

        public override string ToString() => name + "(" + operands[0] + ", " + operands[1] + ")";
    }

    // Value rules shared by the operators: nulls, comparisons and text forms.
    internal static class CriteriaValues
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static bool IsNull(object value) => value == null || value is DBNull;

        public static bool ToBool(object value, string context)
        {
            if (IsNull(value)) return false;
            if (value is bool flag) return flag;
            throw new InvalidOperationException(context + " expects boolean operands, got " + value.GetType().Name + ".");
        }

        public static bool Compare(object left, object right, BinaryOperatorType type)
        {
            bool leftNull = IsNull(left), rightNull = IsNull(right);
            if (leftNull || rightNull)
            {
                if (type == BinaryOperatorType.Equal) return leftNull && rightNull;
                return type == BinaryOperatorType.NotEqual && !(leftNull && rightNull);
            }
            Normalize(ref left, ref right);
            Normalize(ref right, ref left);
            switch (type)
            {
                case BinaryOperatorType.Equal: return left.Equals(right);
                case BinaryOperatorType.NotEqual: return !left.Equals(right);
                case BinaryOperatorType.Greater: return Order(left, right) > 0;
                case BinaryOperatorType.Less: return Order(left, right) < 0;
                case BinaryOperatorType.LessOrEqual: return Order(left, right) <= 0;
                default: return Order(left, right) >= 0;
            }
        }

        // Makes 'value' comparable with 'other': an enum becomes its name (against a string) or its number,
        // a char against a string becomes a string, and numbers of different types become double or decimal.
        private static void Normalize(ref object value, ref object other)
        {
            if (value is Enum && !(other is Enum))
                value = other is string ? value.ToString() : (object)Convert.ToDecimal(value, Invariant);
            if (value is char && other is string) value = value.ToString();
            if (IsNumber(value) && IsNumber(other) && value.GetType() != other.GetType())
            {
                bool floating = value is double || value is float || other is double || other is float;
                value = floating ? (object)Convert.ToDouble(value, Invariant) : Convert.ToDecimal(value, Invariant);
                other = floating ? (object)Convert.ToDouble(other, Invariant) : Convert.ToDecimal(other, Invariant);
            }
        }

        private static bool IsNumber(object value)
        {
            if (value == null || value is Enum) return false;
            TypeCode code = Convert.GetTypeCode(value);
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        private static int Order(object left, object right)
        {
            if (left is string leftText && right is string rightText) return string.CompareOrdinal(leftText, rightText);
            if (left.GetType() == right.GetType() && left is IComparable comparable) return comparable.CompareTo(right);
            throw new InvalidOperationException(
                "Cannot order a " + left.GetType().Name + " against a " + right.GetType().Name + ".");
        }

        public static string AsText(object value)
        {
            if (IsNull(value)) return null;
            return value is IFormattable formattable ? formattable.ToString(null, Invariant) : value.ToString();
        }

        public static string Wrap(CriteriaOperator operand)
        {
            bool simple = operand is OperandProperty || operand is OperandValue || operand is FunctionOperator;
            return simple ? operand.ToString() : "(" + operand + ")";
        }

        public static string Format(object value)
        {
            if (IsNull(value)) return "Null";
            if (value is bool flag) return flag ? "True" : "False";
            if (value is DateTime date)
            {
                string pattern = date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF";
                return "#" + date.ToString(pattern, Invariant) + "#";
            }
            if (value is decimal) return AsText(value) + "m";
            if (value is float) return AsText(value) + "f";
            if (IsNumber(value)) return AsText(value);
            return "'" + AsText(value).Replace("'", "''") + "'";
        }
    }

    // A small tokenizer and a recursive-descent parser. Precedence: comparison > Not > And > Or.
    internal sealed class CriteriaParser
    {
        private enum Kind { Identifier, Property, Value, Parameter, Symbol, End }

        // Text is the source text; Value the literal value, or the path of a [..] property.
        private struct Token { public Kind Kind; public string Text; public object Value; public int Position; }

        private static readonly string[] Symbols = { "==", "<>", "!=", "<=", ">=", "&&", "||", "=", "<", ">", "!", "(", ")", "," };
        /// <summary>
        /// The DevExpress parser also accepts In, Between and Like, and the arithmetic symbols + -
        /// * / %. This stub has none of them, so such criteria throw CriteriaParserException. Here
        /// 'is' can only start Is Null or Is Not Null.
        /// </summary>
        private static readonly string[] Keywords = { "and", "or", "not", "is", "null", "true", "false" };
        private static readonly Dictionary<string, BinaryOperatorType> Comparisons = new Dictionary<string, BinaryOperatorType>
        {
            { "=", BinaryOperatorType.Equal }, { "==", BinaryOperatorType.Equal },
            { "<>", BinaryOperatorType.NotEqual }, { "!=", BinaryOperatorType.NotEqual },
            { "<", BinaryOperatorType.Less }, { "<=", BinaryOperatorType.LessOrEqual },
            { ">", BinaryOperatorType.Greater }, { ">=", BinaryOperatorType.GreaterOrEqual },
        };

        private readonly string text;
        private readonly object[] parameters;
        private readonly List<Token> tokens = new List<Token>();
        private int index;
        private int parameterIndex;

        public CriteriaParser(string text, object[] parameters)
        {
            this.text = text;
            this.parameters = parameters;
            Tokenize();
        }

        private Token Current => tokens[index];

        public CriteriaOperator ParseAll()
        {
            CriteriaOperator result = ParseGroup(GroupOperatorType.Or);
            if (Current.Kind != Kind.End) throw Error(Current);
            return result;
        }

        // Or binds loosest, then And, then Not; the operands of Not are comparisons.
        private CriteriaOperator ParseGroup(GroupOperatorType type)
        {
            bool isOr = type == GroupOperatorType.Or;
            Func<CriteriaOperator> operand = () => isOr ? ParseGroup(GroupOperatorType.And) : ParseUnary();
            var operands = new List<CriteriaOperator> { operand() };
            while (IsKeyword(Current, isOr ? "or" : "and") || IsSymbol(Current, isOr ? "||" : "&&"))
            {
                index++;
                operands.Add(operand());
            }
            return operands.Count == 1 ? operands[0] : new GroupOperator(type, operands.ToArray());
        }

        private CriteriaOperator ParseComparison()
        {
            CriteriaOperator left = ParsePrimary();
            BinaryOperatorType type;
            if (IsKeyword(Current, "is"))
            {
                index++;
                bool negate = IsKeyword(Current, "not");
                if (negate) index++;
                if (!IsKeyword(Current, "null")) throw Error(Current, "expected Null");
                index++;
                CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return negate ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
            }
            if (Current.Kind != Kind.Symbol || !Comparisons.TryGetValue(Current.Text, out type)) return left;
            index++;
            return new BinaryOperator(left, ParsePrimary(), type);
        }

        private CriteriaOperator ParseUnary()
        {
            if (!IsKeyword(Current, "not") && !IsSymbol(Current, "!")) return ParseComparison();
            index++;
            return new UnaryOperator(UnaryOperatorType.Not, ParseUnary());
        }

        private CriteriaOperator ParsePrimary()
        {
            Token token = Current;
            index++;
            switch (token.Kind)
            {
                case Kind.Value:
                    return new OperandValue(token.Value);
                case Kind.Property:
                    return new OperandProperty((string)token.Value);
                case Kind.Parameter:
                    if (parameterIndex >= parameters.Length)
                        throw Error(token, "there is no value for parameter " + (parameterIndex + 1));
                    return new OperandValue(parameters[parameterIndex++]);
                case Kind.Symbol when token.Text == "(":
                    CriteriaOperator inner = ParseGroup(GroupOperatorType.Or);
                    Expect(")");
                    return inner;
                case Kind.Identifier:
                    string word = token.Text.ToLowerInvariant();
                    if (IsSymbol(Current, "(")) return ParseFunction(token);
                    if (word == "true" || word == "false") return new OperandValue(word == "true");
                    if (word == "null") return new OperandValue(null);
                    if (!Keywords.Contains(word)) return new OperandProperty(token.Text);
                    break;
            }
            throw Error(token);
        }

        // IsNull(X) becomes Is Null; Contains / StartsWith / EndsWith take two arguments.
        private CriteriaOperator ParseFunction(Token name)
        {
            bool isNull = string.Equals(name.Text, "IsNull", StringComparison.OrdinalIgnoreCase);
            if (!isNull && !FunctionOperator.Names.Contains(name.Text, StringComparer.OrdinalIgnoreCase))
                throw Error(name, "unknown function '" + name.Text + "'");
            index++;
            var arguments = new List<CriteriaOperator>();
            while (!IsSymbol(Current, ")"))
            {
                if (arguments.Count > 0) Expect(",");
                arguments.Add(ParseGroup(GroupOperatorType.Or));
            }
            index++;
            int expected = isNull ? 1 : 2;
            if (arguments.Count != expected)
                throw Error(name, name.Text + " takes " + expected + " argument(s), not " + arguments.Count);
            return isNull
                ? new UnaryOperator(UnaryOperatorType.IsNull, arguments[0])
                : (CriteriaOperator)new FunctionOperator(name.Text, arguments.ToArray());
        }

        private void Expect(string symbol)
        {
            if (!IsSymbol(Current, symbol)) throw Error(Current, "expected '" + symbol + "'");
            index++;
        }

        private static bool IsKeyword(Token token, string word) =>
            token.Kind == Kind.Identifier && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);

        private static bool IsSymbol(Token token, string symbol) => token.Kind == Kind.Symbol && token.Text == symbol;

        private CriteriaParserException Error(Token token, string problem = null)
        {
            string found = token.Kind == Kind.End ? "end of text" : "'" + token.Text + "'";
            if (problem == null) problem = "unexpected " + found;
            else if (problem.StartsWith("expected")) problem += " but found " + found;
            return Error(token.Position, problem);
        }

        private CriteriaParserException Error(int position, string problem) =>
            new CriteriaParserException(
                "Cannot parse criteria \"" + text + "\": " + problem + " at position " + (position + 1) + ".");

        private void Add(Kind kind, int start, int end, object value) =>
            tokens.Add(new Token { Kind = kind, Text = text.Substring(start, end - start), Value = value, Position = start });

        private void Tokenize()
        {
            int i = 0;
            while (true)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (i >= text.Length) break;
                int start = i;
                char c = text[i];
                char next = i + 1 < text.Length ? text[i + 1] : '\0';
                if (c == '[' || c == '#')
                {
                    int close = text.IndexOf(c == '[' ? ']' : '#', i + 1);
                    if (close < 0) throw Error(start, "unterminated '" + c + "'");
                    string body = text.Substring(i + 1, close - i - 1).Trim();
                    i = close + 1;
                    DateTime date;
                    if (c == '[')
                        Add(Kind.Property, start, i, CheckPath(body, start));
                    else if (DateTime.TryParse(body, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        Add(Kind.Value, start, i, date);
                    else
                        throw Error(start, "invalid date '" + body + "'");
                }
                else if (c == '\'')
                {
                    var value = new StringBuilder();
                    for (i++; i >= text.Length || text[i] != '\'' || (i + 1 < text.Length && text[i + 1] == '\''); i++)
                    {
                        if (i >= text.Length) throw Error(start, "unterminated string");
                        if (text[i] == '\'') i++;
                        value.Append(text[i]);
                    }
                    Add(Kind.Value, start, ++i, value.ToString());
                }
                else if (char.IsDigit(c) || ((c == '-' || c == '.') && char.IsDigit(next)))
                {
                    i = ReadNumber(start);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.')) i++;
                    Add(Kind.Identifier, start, i, CheckPath(text.Substring(start, i - start), start));
                }
                else if (c == '?')
                {
                    Add(Kind.Parameter, start, ++i, null);
                }
                else
                {
                    string symbol = Symbols.FirstOrDefault(s => string.CompareOrdinal(text, start, s, 0, s.Length) == 0);
                    if (symbol == null) throw Error(start, "unexpected character '" + c + "'");
                    i += symbol.Length;
                    Add(Kind.Symbol, start, i, null);
                }
            }
            tokens.Add(new Token { Kind = Kind.End, Text = "", Position = text.Length });
        }

        // Integers are int (long when large); a fraction makes a double; suffix m gives decimal, f float.
        private int ReadNumber(int start)
        {
            int i = start + 1;
            bool fraction = text[start] == '.';
            for (; i < text.Length; i++)
            {
                if (!fraction && text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])) fraction = true;
                else if (!char.IsDigit(text[i])) break;
            }
            string digits = text.Substring(start, i - start);
            char suffix = i < text.Length ? char.ToLowerInvariant(text[i]) : '\0';
            CultureInfo culture = CultureInfo.InvariantCulture;
            object value;
            int integer;
            long large;
            if (suffix == 'm' || suffix == 'f')
            {
                i++;
                value = suffix == 'm'
                    ? (object)decimal.Parse(digits, NumberStyles.Float, culture)
                    : float.Parse(digits, NumberStyles.Float, culture);
            }
            else if (fraction) value = double.Parse(digits, NumberStyles.Float, culture);
            else if (int.TryParse(digits, NumberStyles.Integer, culture, out integer)) value = integer;
            else if (long.TryParse(digits, NumberStyles.Integer, culture, out large)) value = large;
            else throw Error(start, "the number " + digits + " is too large");
            if (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                throw Error(i, "unexpected character '" + text[i] + "' after a number");
            Add(Kind.Value, start, i, value);
            return i;
        }

        private string CheckPath(string path, int position)
        {
            if (path.Split('.').Any(step => step.Trim().Length == 0))
                throw Error(position, "invalid property name '" + path + "'");
            return path;
        }
    }
}
