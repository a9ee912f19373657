/*
 * Reduces one kind of sub-expression at a time inside a calculated-field formula string. Each
 * method finds its pattern with a regex and computes each match. It writes the result back into
 * the text as an invariant-culture string and returns the rewritten formula. Math-function
 * arguments and ternary branches are first handed back to EvaluateExpression, so nested pieces are
 * reduced before the outer call is computed. Which pass runs first, and how often, is left to the
 * caller; text that matches nothing comes back unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Text.Json;
using Syncfusion.XlsIO;

namespace Syncfusion.Pivot.Engine
{
    /// <summary>
    /// Specifies the PivotEngine.
    /// </summary>
    /// <typeparam name="TValue">Type parameter <c>TValue</c>.</typeparam>
    public partial class PivotEngine<TValue>
    {

        // Method for evaluate the Mathematical Expression
        private string EvaluateMathExpression(string expression)
        {
            // groups[2] is read as the function name and groups[3] as the raw, comma-separated
            // argument text.
            MatchCollection matches = mathRegex.Matches(expression);

            // With no matches the expression is returned untouched and no builder is allocated.
            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                // Matches are walked from last to first; each Replace call swaps every occurrence
                // of that match's text in the builder, not just the one at the match position.
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        string operatorValue = groups[2].Value;


                        // Arguments are split on every comma, and only split[0] and split[1] are
                        // used, so any third argument is ignored.
                        string[] split = groups[3].Value.Split(","); // Getting the arguments

                        //check if the math function contains two arguments for "POW,MAX,MIN" and more than two arguments for the Round function
                        if ((operatorValue == POW || operatorValue == MIN || operatorValue == MAX || operatorValue == ROUND) && split.Length > 1)
                        {
                            // Each argument is reduced by EvaluateExpression before conversion, so
                            // if they reduce to 2 and 3 then POW gives 8, MIN 2 and MAX 3. ROUND
                            // with two arguments uses the second as the digit count, so 2.345 with
                            // 1 gives 2.3. Math.Round rounds midpoints to even. The invariant
                            // culture keeps "." as the decimal separator in the written result.
                            sb.Replace(
                            matches[i].Value, Convert.ToString(operatorValue == POW ? Math.Pow(PivotUtils.ConvertToDouble(EvaluateExpression(split[0])), PivotUtils.ConvertToDouble(EvaluateExpression(split[1]))) : operatorValue == MIN ? Math.Min(PivotUtils.ConvertToDouble(EvaluateExpression(split[0])), PivotUtils.ConvertToDouble(EvaluateExpression(split[1]))) : operatorValue == MAX ? Math.Max(PivotUtils.ConvertToDouble(EvaluateExpression(split[0])), PivotUtils.ConvertToDouble(EvaluateExpression(split[1]))) : operatorValue == ROUND ? Math.Round(PivotUtils.ConvertToDouble(EvaluateExpression(split[0])), PivotUtils.ConvertToInt32(EvaluateExpression(split[1]))) : (double?)null, CultureInfo.InvariantCulture));
                        }
                        //check if the math function contains one argument for the "ROUND,SQRT,CBRT,ABS,FLOOR,SIN,COS,TAN,EXP,LOG,LOG10,CEILING"
                        else if (operatorValue == ROUND || operatorValue == SQRT || operatorValue == CBRT || operatorValue == ABS || operatorValue == FLOOR || operatorValue == SIN || operatorValue == COS || operatorValue == TAN || operatorValue == EXP || operatorValue == LOG || operatorValue == LOG10 || operatorValue == CEILING)
                        {
                            // Reached with ROUND and one argument, or with any of the
                            // single-argument functions; the whole groups[3] text is evaluated as
                            // one value. One-argument ROUND rounds half to even, so 2.5 gives 2
                            // and 3.5 gives 4. A POW, MIN or MAX match with a single argument
                            // reaches neither branch and is left in the text as is. SQRT or LOG of
                            // a negative number yields NaN, which is written into the formula as
                            // text.
                            sb.Replace(
                            matches[i].Value, Convert.ToString(operatorValue == ROUND ? Math.Round(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == SQRT ? Math.Sqrt(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == CBRT ? Math.Cbrt(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == ABS ? Math.Abs(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == FLOOR ? Math.Floor(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == SIN ? Math.Sin(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == COS ? Math.Cos(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == TAN ? Math.Tan(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == EXP ? Math.Exp(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == LOG ? Math.Log(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == LOG10 ? Math.Log10(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : operatorValue == CEILING ? Math.Ceiling(PivotUtils.ConvertToDouble(EvaluateExpression(groups[3].Value))) : (double?)null, CultureInfo.InvariantCulture));
                        }
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }

        // Method for evaluate the Ternary Expression
        private string EvaluateTernaryExpression(string expression)
        {
            // groups[1] is the condition, groups[2] the value used when true and groups[3] the
            // value used otherwise.
            MatchCollection matches = ternaryRegex.Matches(expression);
            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        // The condition counts as true only if it equals TRUE exactly, case
                        // included. Only the chosen branch is passed to EvaluateExpression, so the
                        // other branch is never computed.
                        sb.Replace(
                        matches[i].Value, Convert.ToString(groups[1].Value.Equals(TRUE, StringComparison.Ordinal) ? EvaluateExpression(groups[2].Value) : EvaluateExpression(groups[3].Value), CultureInfo.InvariantCulture));
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }


        // Method for evaluate the Relational Expression
        private string EvaluateRelationalExpression(string expression)
        {
            // groups[1] and groups[3] are the operands and groups[2] the comparison operator.
            MatchCollection matches = relationalRegex.Matches(expression);
            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        string operatorValue = groups[2].Value;
                        // Any operator outside these six leaves the match unchanged in the text.
                        if (operatorValue == ">" || operatorValue == GREATER_THAN_EQUAL || operatorValue == "<" || operatorValue == LESS_THEN_EQUAL || operatorValue == EQUALS || operatorValue == NOT_EQUALS)
                        {
                            // Both sides are compared as doubles, so "2" and "2.0" are equal. The
                            // bool result is written back with Convert.ToString, which gives
                            // "True" or "False".
                            sb.Replace(
                            matches[i].Value, Convert.ToString(operatorValue == ">" ? PivotUtils.ConvertToDouble(groups[1].Value) > PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == GREATER_THAN_EQUAL ? PivotUtils.ConvertToDouble(groups[1].Value) >= PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == "<" ? PivotUtils.ConvertToDouble(groups[1].Value) < PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == LESS_THEN_EQUAL ? PivotUtils.ConvertToDouble(groups[1].Value) <= PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == EQUALS ? PivotUtils.ConvertToDouble(groups[1].Value) == PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == NOT_EQUALS ? PivotUtils.ConvertToDouble(groups[1].Value) != PivotUtils.ConvertToDouble(groups[3].Value) : (bool?)null, CultureInfo.InvariantCulture), matches[i].Index, matches[i].Length);
                        }
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }

        // Method for evaluate the Logical Expression for the and,or
        private string EvaluateLogicalExpression(string expression)
        {
            // groups[2] is the operator; the operands in groups[1] and groups[3] are expected to
            // be already reduced truth values.
            MatchCollection matches = logicalRegex.Matches(expression);

            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        string operatorValue = groups[2].Value;
                        // An operand counts as true only when it equals TRUE exactly; anything
                        // else counts as false. An operator other than AND or OR gives a null
                        // result, which Convert.ToString writes as an empty string.
                        sb.Replace(
                           matches[i].Value, Convert.ToString(operatorValue == AND ? groups[1].Value.Equals(TRUE, StringComparison.Ordinal) && groups[3].Value.Equals(TRUE, StringComparison.Ordinal) : operatorValue == OR ? groups[1].Value.Equals(TRUE, StringComparison.Ordinal) || groups[3].Value.Equals(TRUE, StringComparison.Ordinal) : (bool?)null, CultureInfo.InvariantCulture));
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }

        // Method for evaluate the Arithmetic Expression
        private string EvaluateArithmeticExpression(string expression)
        {
            // groups[1] and groups[3] are the operands and groups[2] one of + - * /.
            MatchCollection matches = arithmeticRegex.Matches(expression);
            if (matches.Count > 0)
            {
                StringBuilder sb = new StringBuilder(expression);
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        string operatorValue = groups[2].Value;
                        // Operands are converted to double before the operation, so 7 / 2 gives
                        // 3.5. Division by zero follows double rules, giving Infinity or NaN,
                        // which is written back as text.
                        sb.Replace(
                        matches[i].Value, Convert.ToString(operatorValue == "+" ? PivotUtils.ConvertToDouble(groups[1].Value) + PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == "-" ? PivotUtils.ConvertToDouble(groups[1].Value) - PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == "*" ? PivotUtils.ConvertToDouble(groups[1].Value) * PivotUtils.ConvertToDouble(groups[3].Value) : operatorValue == "/" ? PivotUtils.ConvertToDouble(groups[1].Value) / PivotUtils.ConvertToDouble(groups[3].Value) : (double?)null, CultureInfo.InvariantCulture), matches[i].Index, matches[i].Length);
                    }
                }
                expression = sb.ToString();
            }
            return expression;
        }

        // Method for evaluate the power value using the Math.Pow .
        private static string UpdatePowerFormula(string formula)
        {
            // check whether the formula containg the "^" symbol since it may be exponent value
            if (formula.IndexOf('^', StringComparison.Ordinal) > -1)
            {
                // [\w.] matches letters, digits, underscore and the decimal point, so in "2.5^3"
                // the two sides are "2.5" and "3".
                MatchCollection matches = Regex.Matches(formula, "([\\w.]*)\\^([\\w.]*)", RegexOptions.CultureInvariant);
                StringBuilder sb = new StringBuilder(formula);
                // Going backwards keeps the index of every earlier match valid, because each
                // replacement only shifts text that comes after it.
                for (int i = matches.Count - 1; i > -1; i--)
                {
                    if (matches[i].Success)
                    {
                        GroupCollection groups = matches[i].Groups;
                        // The indexed Replace rewrites only this occurrence, so "2^3" becomes "8".
                        // double.Parse throws FormatException when either side is empty or not a
                        // number, so a match such as "^3" stops the whole call.
                        sb.Replace(matches[i].Value, PivotUtils.ConvertToString(Math.Pow(double.Parse(groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture), double.Parse(groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture))), matches[i].Index, matches[i].Length);
                    }
                }
                return sb.ToString();
            }
            return formula;
        }
    }
}
