// Stand-in for the GRES expression solver (headless; not its code): parses an expression once into a tree of
// closures and evaluates it with the current value of its variable.
using System;
using System.Globalization;
using GRES_Calculator;
using GRES_Utilities;

/// <summary>
/// Solves an expression of numbers (1.5, 1.5E-05; ',' is read as a decimal mark too), i-suffixed integers (integer
/// arithmetic while both operands are integers: 10i/3i = 3), $variables (every $name takes the value given to
/// SetVariable, 0 until then), the constants pi, twopi and e, + - * / % ^ with the usual precedence (^ is
/// right-associative and binds tighter than unary minus: -2^2 = -4, 2^-1 = 0.5), parentheses and the functions sqrt,
/// abs, sin, cos, tan, exp and log. An empty expression is 0; a malformed one throws a FormatException.
/// </summary>
[Serializable]
public class GRES_Solver
{
    string expression;
    float variable;
    [NonSerialized] Func<GRES_Number> root;

    public GRES_Solver() { }
    public GRES_Solver(string expression) => this.expression = expression;

    public void SetExpression(string expression)
    {
        this.expression = expression;
        root = null;
    }

    public void Prepare() => root = new GRES_Parser(expression, () => variable).Parse();

    public void SetVariable(float value) => variable = value;

    /// Prepares first when the expression is not parsed yet.
    public float Evaluate()
    {
        if (root == null) Prepare();
        return (float)root().Value;
    }
}

namespace GRES_Calculator
{
    /// A value: a double, or an integer while it only comes from i-suffixed integers.
    internal readonly struct GRES_Number
    {
        public readonly double Value;
        public readonly bool IsInt;
        public GRES_Number(double value, bool isInt = false) { Value = value; IsInt = isInt; }
    }

    /// Recursive descent: sum := product (+|- product)*; product := unary (*|/|% unary)*;
    /// unary := (+|-) unary | primary [^ unary]; primary := number | $name | constant | function(sum) | (sum).
    internal sealed class GRES_Parser
    {
        readonly string s;
        readonly Func<float> variable;
        int p;

        public GRES_Parser(string expression, Func<float> variable)
        {
            s = expression ?? "";
            this.variable = variable;
        }

        public Func<GRES_Number> Parse()
        {
            if (Peek() == '\0') return () => new GRES_Number(0);
            var e = Sum();
            if (Peek() != '\0') throw Error("unexpected '" + s[p] + "'");
            return e;
        }

        char Peek()
        {
            while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
            return p < s.Length ? s[p] : '\0';
        }

        bool Eat(char c)
        {
            if (Peek() != c) return false;
            p++;
            return true;
        }

        FormatException Error(string what) => new FormatException($"GRES: {what} at {p} in \"{s}\"");

        Func<GRES_Number> Sum()
        {
            var l = Product();
            for (char c; (c = Peek()) == '+' || c == '-';)
            {
                p++;
                l = Binary(c, l, Product());
            }
            return l;
        }

        Func<GRES_Number> Product()
        {
            var l = Unary();
            for (char c; (c = Peek()) == '*' || c == '/' || c == '%';)
            {
                p++;
                l = Binary(c, l, Unary());
            }
            return l;
        }

        Func<GRES_Number> Unary()
        {
            if (Eat('+')) return Unary();
            if (Eat('-'))
            {
                var a = Unary();
                return () => { var v = a(); return new GRES_Number(-v.Value, v.IsInt); };
            }
            var b = Primary();
            return Eat('^') ? Binary('^', b, Unary()) : b;
        }

        Func<GRES_Number> Primary()
        {
            char c = Peek();
            if (Eat('('))
            {
                var e = Sum();
                if (!Eat(')')) throw Error("')' expected");
                return e;
            }
            if (char.IsDigit(c) || c == '.' || c == ',') return Number();
            if (Eat('$'))
            {
                if (Name().Length == 0) throw Error("variable name expected");
                return () => new GRES_Number(variable());
            }
            string name = Name().ToLowerInvariant();
            if (name.Length == 0) throw Error(c == '\0' ? "value expected" : "unexpected '" + c + "'");
            if (Eat('('))
            {
                var f = GRES_Functions.Function(name) ?? throw Error("unknown function " + name);
                var a = Sum();
                if (!Eat(')')) throw Error("')' expected");
                return () => new GRES_Number(f(a().Value));
            }
            if (!GRES_Functions.Constant(name, out double k)) throw Error("unknown name " + name);
            return () => new GRES_Number(k);
        }

        string Name()
        {
            int start = p;
            while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_')) p++;
            return s.Substring(start, p - start);
        }

        Func<GRES_Number> Number()
        {
            int start = p;
            while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.' || s[p] == ',')) p++;
            if (p < s.Length && (s[p] == 'e' || s[p] == 'E'))
            {
                int q = p + 1;
                if (q < s.Length && (s[q] == '+' || s[q] == '-')) q++;
                if (q < s.Length && char.IsDigit(s[q]))
                    for (p = q; p < s.Length && char.IsDigit(s[p]);) p++;
            }
            string text = s.Substring(start, p - start).Replace(',', '.');
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                throw Error("bad number " + text);
            bool isInt = p < s.Length && s[p] == 'i';
            if (isInt)
            {
                p++;
                v = Math.Truncate(v);
            }
            return () => new GRES_Number(v, isInt);
        }

        static Func<GRES_Number> Binary(char op, Func<GRES_Number> a, Func<GRES_Number> b) => () => Apply(op, a(), b());

        static GRES_Number Apply(char op, GRES_Number a, GRES_Number b)
        {
            double x = a.Value, y = b.Value;
            // Integer arithmetic unless it has no integer answer (division by 0, negative power).
            if (a.IsInt && b.IsInt && !((op == '/' || op == '%') && y == 0) && !(op == '^' && y < 0))
            {
                long i = (long)x, j = (long)y;
                return new GRES_Number(op switch
                {
                    '+' => i + j,
                    '-' => i - j,
                    '*' => i * j,
                    '/' => i / j,
                    '%' => i % j,
                    _ => (long)Math.Pow(i, j)
                }, true);
            }
            return new GRES_Number(op switch
            {
                '+' => x + y,
                '-' => x - y,
                '*' => x * y,
                '/' => x / y,
                '%' => x % y,
                _ => Math.Pow(x, y)
            });
        }
    }
}

namespace GRES_Utilities
{
    /// The named constants and one-argument functions an expression may use.
    internal static class GRES_Functions
    {
        internal static bool Constant(string name, out double value)
        {
            value = name switch { "pi" => Math.PI, "twopi" => 2 * Math.PI, "e" => Math.E, _ => double.NaN };
            return !double.IsNaN(value);
        }

        internal static Func<double, double> Function(string name) => name switch
        {
            "sqrt" => Math.Sqrt,
            "abs" => Math.Abs,
            "sin" => Math.Sin,
            "cos" => Math.Cos,
            "tan" => Math.Tan,
            "exp" => Math.Exp,
            "log" => Math.Log,
            _ => null
        };
    }
}
