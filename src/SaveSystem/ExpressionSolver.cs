/*
 * Evaluates text expressions of four kinds: float arithmetic, boolean logic, four-component vector
 * arithmetic, and '+'-joined string concatenation. Bare names are resolved against the variables
 * in GameManager.Instance.saveManager. The float and bool solvers first reduce top-level
 * parenthesized groups by calling themselves on each group's contents and splicing the result back
 * as text, then repeatedly rewrite the leftmost operator match with its computed value until none
 * remains. The vector solver instead folds a list of operands. Intermediate results travel as text
 * made by ToString, so later regex passes must be able to read them back; this is why vector
 * results write minus signs as '_'. Names that match no suitable save variable resolve to "0",
 * false or an empty string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SaveSystem
{
    /// <summary>
    /// This static class aims to parse string expressions in order to get values in the save variables for example
    /// </summary>
    public static class ExpressionSolver
    {
        #region Common methods
        /// <summary>
        /// Splits an expression into its top-level parenthesized groups and the plain text between
        /// them, in order. Each entry's bool is true for a group, whose text is stored without its
        /// outer parentheses while nested ones stay inside. Example: "2*(3+4)-1" gives
        /// (false,"2*"), (true,"3+4"), (false,"-1"), and "(1+(2))" gives the single group "1+(2)".
        /// It returns false when nothing was split off or a '(' is left unclosed, and callers then
        /// use the expression as it is.
        /// </summary>
        private static bool HasParenthesisToBreakUp(string expression, out List<Pair<bool, string>> list)
        {
            list = new List<Pair<bool, string>>();

            var foundParenthesis = false;
            int parenthesisCount = 0;
            var pair = string.Empty;
            foreach (var atom in expression)
            {
                // check parenthesis count
                if (parenthesisCount < 0)
                    return false;

                switch (atom)
                {
                    case '(':
                        parenthesisCount += 1;
                        // Only the '(' that opens a top-level group is dropped and flushes the
                        // pending plain text; a nested '(' is kept as part of the group's text.
                        if (!foundParenthesis)
                        {
                            foundParenthesis= true;
                            
                            // we are at the start parenthesis, add last pair if needed
                            if (pair.Length > 0)
                            {
                                list.Add(new Pair<bool, string>(false, pair));
                                pair = string.Empty;
                            }
                        }
                        else
                        {
                            pair += atom;
                        }
                        break;
                    case ')':
                        parenthesisCount -= 1;
                        // The group closes only when the count returns to zero; any inner ')'
                        // stays in the text so the recursive call can split it again.
                        if (parenthesisCount == 0 && pair.Length > 0)
                        {
                            foundParenthesis = false;
                            list.Add(new Pair<bool, string>(true, pair));
                            pair = string.Empty;
                        }
                        else
                        {
                            pair += atom;
                        }
                        break;
                    default:
                        pair += atom;
                        break;
                }
            }

            // nope, we are at the end, there is something odd
            if (parenthesisCount > 0 || list.Count == 0)
                return false;

            // Trailing text after the last group is added only after the empty-list test above, so
            // an expression with no parentheses at all still returns false.
            if (pair.Length > 0)
            {
                list.Add(new Pair<bool, string>(false, pair));
            }

            return true;
        }

        /// <summary>
        /// This method finds the operations elements and get their values
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="MatchFunction"></param>
        /// <returns></returns>
        private static string GetSaveValues(string expression, Func<string, string> MatchFunction)
        {
            // Spaces are removed first so that each name or number forms one unbroken token.
            expression = expression.Replace(" ", "");

            // Group 1 captures a run of characters other than + - * / ( ) and also ?, : and |. So
            // names, numbers, dotted vector elements such as "pos.x" and brackets all become
            // tokens, while an operator next to the token is consumed but left out of the group.
            var importedVariableRegex = new Regex(@"(?:\+|\-|\*|\/|\(|\(|)([^(?:\+|\-|\*|\/|\(|\()]+)(?:\+|\-|\*|\/|\(|\(|)");

            // Reverse array to avoid writing error
            var importedVariables = importedVariableRegex.Matches(expression);
            // Matches are replaced from last to first so that a replacement of a different length
            // does not shift the indexes of matches still waiting. Example: with a giving "10" and
            // b giving "2", "a+b" first becomes "a+2" and then "10+2".
            for (int i = importedVariables.Count - 1; i >= 0; i--)
            {
                var importedVariable = importedVariables[i].Groups[1];
                expression = expression.Remove(importedVariable.Index, importedVariable.Length);
                expression = expression.Insert(importedVariable.Index, MatchFunction.Invoke(importedVariable.Value));
            }

            return expression;
        }

        /// <summary>
        /// Trim multiplication operations signs
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static string TrimAroundOperationSigns(string expression)
        {
            // Each pattern removes any run of spaces on either side of the sign, so "a + b"
            // becomes "a+b". The last two join ") (" into ")(" and "] [" into "][" so that
            // AddMissingMultiplySigns sees them as adjacent.
            expression = Regex.Replace(expression, " *\\+ *", "+");
            expression = Regex.Replace(expression, " *\\- *", "-");
            expression = Regex.Replace(expression, " *\\* *", "*");
            expression = Regex.Replace(expression, " *\\/ *", "/");

            expression = Regex.Replace(expression, "\\) *\\(", ")(");
            expression = Regex.Replace(expression, "\\] *\\[", "][");

            return expression;
        }

        /// <summary>
        /// Since we omit most multiplication in writing (or substitute by space characters)
        /// we need to replace them to do the calculations
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static string AddMissingMultiplySigns(string expression)
        {
            // Trimming first matters because a space counts as a non-operator: without it "2 +
            // (3)" would become "2 + *(3)", while the trimmed "2+(3)" has nothing to match.
            expression = TrimAroundOperationSigns(expression);
            // Finds a ')' or ']' followed by a non-operator, or a non-operator followed by '(' or
            // '['. Example: "2(3)" becomes "2*(3)", and ")(" becomes ")*(". A vector literal's
            // '[', ';' and ']' count as operators, so "[(1+2);3]" is left as it is.
            Regex regex = new Regex(@"(?:(:?\]|\))[^\+\-\*\/\);\]])|(?:[^\+\-\*\/\(\[;](:?\[|\())");
            while (regex.IsMatch(expression))
            {
                
                // Only the first match is handled per pass, then the string is scanned again,
                // because the insertion shifts every later position. The inserted '*' is itself an
                // operator, so the same spot cannot match twice and the loop ends.
                expression = expression.Insert(regex.Match(expression).Index+1, "*");
            }

            return expression;
        }
        #endregion

        #region Float
        /// <summary>
        /// Solve a float expression
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static float SolveFloatExpression(string expression)
        {
            // Names are replaced by values before anything else, so the later steps see only
            // numbers, operators and parentheses. Example: "2(1+3)" becomes "2*(1+3)"; the group
            // "1+3" is solved recursively to "4", giving "2*4", and the multiply pass turns that
            // into "8".
            var newExpression = FloatExpressionGetSaveValues(expression);
            newExpression = AddMissingMultiplySigns(newExpression);

            List<Pair<bool, string>> list;
            // we split expression into pairs if they are between parameters
            if (HasParenthesisToBreakUp(newExpression, out list))
            {
                newExpression = "";
                for (int i = 0; i < list.Count; i++)
                {
                    // The recursive call runs the whole pipeline on the group's text, including
                    // name substitution and nested groups. A negative group result such as "-1" is
                    // spliced in as "2*-1", which the multiply pattern accepts.
                    if (list[i].x)
                        newExpression += SolveFloatExpression(list[i].y).ToString();
                    else
                        newExpression += list[i].y;
                }
            }

            // we apply operations
            newExpression = FloatExpressionMultiplyAndDivide(newExpression);
            // Products and quotients are reduced before this pass, which gives '*' and '/'
            // precedence over '+' and '-'.
            newExpression = FloatExpressionAddAndSubstract(newExpression);
            
            // we return the float or 0 if it is not possible
            return newExpression.TryParseCommaDecimal(out var result) ? result : 0f;
        }

        private static string FloatExpressionGetSaveValues(string expression)
        {
            return GetSaveValues(expression, GetFloatValue);
        }

        /// <summary>
        /// Resolves one token from GetSaveValues to number text. A literal number is kept, a Number
        /// save variable gives its value, "name.x" (or y, z, w) gives that component of a Vector
        /// variable, and anything else gives "0" so the arithmetic passes still have an operand.
        /// </summary>
        private static string GetFloatValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogWarning("Bool expression key is null");
                return "0";
            }

            // The '.' is swapped for ',' before parsing with a comma-decimal culture, so a decimal
            // literal parses the way the float helpers below also parse it.
            var newKey = key.Replace('.', ',');
            if (newKey.TryParseCommaDecimal(out var result))
            {
                return newKey;
            }

            // The whole key is looked up first, so a Number variable whose own name ends in ".x"
            // takes precedence over a component of a vector variable.
            if (GameManager.Instance != null)
            {
                if (GameManager.Instance.saveManager.HasVariable(key, out var value) && value.type == VariableType.Number)
                {
                    return value.asFloat.ToString();
                }

                // Group 1 is everything before the last '.' and group 2 the single component
                // letter, so "a.b.y" splits into "a.b" and "y".
                var vectorElementRegex = new Regex(@"\A(.+)\.([xyzw])\Z");

                if (vectorElementRegex.IsMatch(key))
                {
                    var matchParameters = vectorElementRegex.Match(key);
                    var groups = matchParameters.Groups;

                    // the key is a vector element (x, y, z or w)
                    if (GameManager.Instance.saveManager.HasVariable(groups[1].Value, out value))
                    {
                        if (value.type == VariableType.Vector)
                        {
                            var vector = value.asVector;
                            switch (groups[2].Value)
                            {
                                case "x":
                                    return vector.x.ToString();
                                case "y":
                                    return vector.y.ToString();
                                case "z":
                                    return vector.z.ToString();
                                case "w":
                                    return vector.w.ToString();
                            }
                        }
                    }
                }
            }

            return "0";
        }

        private static string FloatExpressionMultiplyAndDivide(string expression)
        {
            // Each loop takes the leftmost "number op number" pair, evaluates it, and puts the
            // result back in its place. Example: "2*3/4" becomes "6/4" and then "1.5". An optional
            // '-' before an operand lets negative results chain; on the left operand only where no
            // digit precedes it, so the '-' of "2-3*-4" stays a subtraction.
            Regex regex = new Regex(@"((?:(?<!\d)\-|)\d+(?:(?:\.|\,)\d+|))(\*|\/)((?:\-|)\d+(?:(?:\.|\,)\d+|))");
            while (regex.IsMatch(expression))
            {
                var match = regex.Match(expression);
                float result = 0;
                if (match.Groups[2].Value == "*")
                {
                    result = match.Groups[1].Value.ParseCommaDecimal() *
                             match.Groups[3].Value.ParseCommaDecimal();
                }
                else
                {
                    result = match.Groups[1].Value.ParseCommaDecimal() /
                             match.Groups[3].Value.ParseCommaDecimal();
                }

                // Replace with a count of 1 rewrites the same leftmost match that was just
                // evaluated, so each pass reduces exactly one operation.
                expression = regex.Replace(expression, result.ToString(), 1);
            }

            return expression;
        }

        /// <summary>
        /// Reduces sums and differences left to right, one leftmost "number op number" pair per
        /// pass, which keeps subtraction left-associative: "5-2-1" becomes "3-1" and then "2". The
        /// right operand may carry its own sign, so "2--3" reads as 2 minus -3 and gives 5.
        /// </summary>
        private static string FloatExpressionAddAndSubstract(string expression)
        {
            Regex regex = new Regex(@"((?:\-|)\d+(?:(?:\.|\,)\d+|))(\+|-)((?:\-|)\d+(?:(?:\.|\,)\d+|))");
            while (regex.IsMatch(expression))
            {
                var match = regex.Match(expression);
                float result = 0;
                if (match.Groups[2].Value == "+")
                {
                    result = match.Groups[1].Value.ParseCommaDecimal() +
                             match.Groups[3].Value.ParseCommaDecimal();
                }
                else
                {
                    result = match.Groups[1].Value.ParseCommaDecimal() -
                             match.Groups[3].Value.ParseCommaDecimal();
                }

                expression = regex.Replace(expression, result.ToString(), 1);
            }

            return expression;
        }
        #endregion

        #region String
        /// <summary>
        /// Solve a complex string expression
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string SolveStringExpression(string expression)
        {
            // Each element is resolved separately and the results are joined in order. Example: a
            // double-quoted Hi with a trailing space, then + name, gives the literal's inner text
            // followed by the String variable name's value.
            var separatedExpression = StringExpressionSeparateElements(expression);

            var finalString = "";
            foreach (var exp in separatedExpression)
            {
                finalString += GetStringValue(exp);
            }

            return finalString;
        }

        
        private static List<string> StringExpressionSeparateElements(string expression)
        {
            // Group 1 takes each run of characters other than '+', so the text is cut at every '+'
            // character.
            Regex regex = new Regex(@"(?:\+|)([^+]+)(?:\+|)");
            List<string> returnValue = new List<string>();
            if (regex.IsMatch(expression))
            {
                foreach (Match match in regex.Matches(expression))
                {
                    returnValue.Add(match.Groups[1].Value);
                }
            }
            else
            {
                // No match happens only for an empty expression or one made solely of '+', and
                // then the expression is kept as the single element.
                returnValue.Add(expression);
            }
            
            // trim start and end spaces from strings
            regex = new Regex(@"\A +| +\Z");
            // Only spaces are trimmed, so a quoted literal's quotes must be its element's first
            // and last characters after this step for GetStringValue to recognize it.
            for (int i = 0; i < returnValue.Count; i++)
            {
                returnValue[i] = regex.Replace(returnValue[i], "");
            }
            return returnValue;
        }

        private static string GetStringValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogWarning("Bool expression key is null");
                return "";
            }
            
            // The quote characters in the pattern are swapped for double quotes, so a literal is
            // text wrapped in double quotes with at least one character inside; an empty pair of
            // quotes falls through to the variable lookup.
            var stringRegex = new Regex(@"\A'(.+)'\Z".Replace("'", "\""));
            if (stringRegex.IsMatch(key))
            {
                return stringRegex.Match(key).Groups[1].Value;
            }
            
            // A name with no variable, a variable that is not a String, or a missing GameManager
            // all give an empty string.
            if (GameManager.Instance != null)
            {
                if (GameManager.Instance.saveManager.HasVariable(key, out var value))
                {
                    if (value.type == VariableType.String)
                        return value.asString;
                }
            }
            
            return string.Empty;
        }
        #endregion

        #region Bool
        /// <summary>
        /// solve a complex boolean expression 
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static bool SolveBoolExpression(string expression)
        {
            List<Pair<bool, string>> list;
            // we split expression into pairs if they are between parameters
            if (HasParenthesisToBreakUp(expression, out list))
            {
                expression = "";
                for (int i = 0; i < list.Count; i++)
                {
                    // A group's result is spliced back as "True" or "False" from bool.ToString,
                    // and TryParseBool lowercases before comparing, so the later passes can read
                    // it back.
                    if (list[i].x)
                        expression += SolveBoolExpression(list[i].y).ToString();
                    else
                        expression += list[i].y;
                }
            }
            
            // we apply operations
            expression = BoolExpressionApplyOperations(expression);
            
            // Finally, we can get the value;
            return GetBoolValue(expression);
        }

        private static string BoolExpressionApplyOperations(string expression)
        {
            // An operand is a run of characters other than '&', '|', '^' and space, so a '!'
            // prefix stays with its operand. The operator is " and ", " or " or " xor " with a
            // space on each side in any letter case, or a run of '&', '|' or '^'. Each pass
            // evaluates the leftmost match, so there is no precedence: "true or false and false"
            // becomes "True and false" and then "False".
            Regex regex = new Regex(@"([^&|^| ]+) *( (?:a|A)(?:n|N)(?:d|D) | (?:x?|X?)(?:o|O)(?:r|R) |&+|\|+|\^+) *([^&|^| ]+)");
            while (regex.IsMatch(expression))
            {
                var match = regex.Match(expression);

                // get bool left
                var left = GetBoolValue(match.Groups[1].Value);
                
                // get operation
                var op = match.Groups[2].Value;
                
                // get bool right
                var right = GetBoolValue(match.Groups[3].Value);

                // we apply the operation
                var result = BoolOperation(left, op, right);

                expression = regex.Replace(expression, result.ToString(), 1);
            }

            return expression;
        }

        /// <summary>
        /// Resolves one operand: first a case-insensitive true/false literal, then a Bool save
        /// variable; any other text gives false.
        /// </summary>
        private static bool GetBoolValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                Debug.LogWarning("Bool expression key is null");
                return false;
            }
            bool not = false;
            bool result = false;
            key = key.Trim();
            // One or more leading '!' are all stripped, each flipping the result, so "!!x" is the
            // same as "x".
            if (key[0] == '!')
            {
                // Example: "!!!x" has three marks, an odd count, so the value of x is inverted.
                not = (key.Length - key.TrimStart('!').Length) % 2 == 1;
                key = key.TrimStart('!');
            }

            if (TryParseBool(key, out var boolResult))
            {
                result = boolResult;
            } else if (GameManager.Instance.saveManager.HasVariable(key, out var value) && value.type == VariableType.Bool)
            {
                result = value.asBool;
            }
            else
            {
                return false;
            }

            if (not)
                return !result;
            return result;
        }

        private static bool TryParseBool(string expression, out bool result)
        {
            //Making the expression lowercase
            expression = expression.ToLower();
            
            // Checking if it is true or false
            if (expression == "true")
            {
                result = true;
                return true;
            }
            else if (expression == "false")
            {
                result = false;
                return true;
            }

            result = false;
            return false;
        }

        private static bool BoolOperation(bool a, string logicalOperator, bool b)
        {
            logicalOperator = logicalOperator.ToLower();

            // Patterns are searched anywhere in the operator text, which still holds its
            // surrounding spaces. "and" is tested first, and xor is tested before or because "xor"
            // also contains "or"; an operator matching none gives false.
            if (Regex.IsMatch(logicalOperator, @"(?:&+)|and"))
            {
                return a && b;
            }
            else if (Regex.IsMatch(logicalOperator, @"(?:\^+)|xor"))
            {
                return a ^ b;
            }

            if (Regex.IsMatch(logicalOperator, @"(?:\|+)|or"))
            {
                return a || b;
            }

            return false;
        }
        #endregion

        #region Vector
        /// <summary>
        /// Matches a literal of two to four members between '[' and ']', separated by ';', where
        /// each member ends in a non-space character and spaces around members are allowed.
        /// Example: "[ 1 ; 2+3 ]" gives the members "1" and "2+3".
        /// </summary>
        private static Regex vectorRegex = new Regex(@"\[ *([^;\]]*[^ ]) *; *([^;\]]*[^ ])(?: *; *([^;\]]*[^ ]))?(?: *; *([^;\]]*[^ ]))? *\]");

        /// <summary>
        /// Solve vector expression
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static Vector4 SolveVectorExpression(string expression)
        {
            // Literals are evaluated before the parenthesis split, so parentheses inside a member
            // such as "[(1+2);3]" are already gone and cannot cut the literal apart.
            expression = AddMissingMultiplySigns(expression);
            expression = VectorExpressionCalculateVectorMembers(expression);

            List<Pair<bool, string>> list;
            // we split expression into pairs if they are between parameters
            if (HasParenthesisToBreakUp(expression, out list))
            {
                expression = "";
                for (int i = 0; i < list.Count; i++)
                {
                    // A group's vector re-enters the text through VectorToString, in the same
                    // literal form that the previous step produced.
                    if (list[i].x)
                        expression += VectorToString(SolveVectorExpression(list[i].y));
                    else
                        expression += list[i].y;
                }
            }
            
            return VectorExpressionApplyOperations(expression);
        }

        private static string VectorExpressionCalculateVectorMembers(string expression)
        {
                // vector
                if (vectorRegex.IsMatch(expression))
                {
                    // Each literal is replaced by its evaluated "[x;y;z;w]" form; string Replace
                    // changes every copy of the same literal text at once.
                    var matchs = vectorRegex.Matches(expression);
                    for (int i = 0; i < matchs.Count; i++)
                    {
                        string result = VectorToString(GetVectorValue(matchs[i].Value));
                        expression = expression.Replace(matchs[i].Value, result);
                    }
                }
            
            return expression;
        }

        private static Vector4 VectorExpressionApplyOperations(string expression)
        {
            // The expression becomes an operand list, products and quotients are folded, then sums
            // and differences, leaving one entry whose vector is the result. The list always has
            // at least one entry because VectorExpressionOperationList always adds a final
            // operand.
            return VectorExpressionAddAndSubstract(VectorExpressionMultiplyAndDivide(VectorExpressionOperationList(expression)))[0].x;
        }

        /// <summary>
        /// Builds (operand, following operator) pairs from left to right, with "" as the last
        /// operator. Example: "[1;2;0;0]*2+[_1;0;0;0]" gives ([1,2,0,0],"*"), ((2,2,2,2),"+") and
        /// ([-1,0,0,0],""); minus signs inside evaluated literals are '_' here, which keeps this
        /// split from cutting them.
        /// </summary>
        private static List<Pair<Vector4, string>> VectorExpressionOperationList(string expression)
        {
            List<Pair<Vector4, string>> list = new List<Pair<Vector4, string>>();
            // A leading minus is read as 0 minus the rest.
            if (expression.StartsWith("-")) expression = "0" + expression;

            // Group 1 is the leftmost run of non-operator characters and group 2 the operator
            // after it; removing that match leaves the rest of the expression for the next pass.
            var operatorRegex = new Regex(@"([^+\-*\/]+)(\+|\-|\*|\/)");
            while (operatorRegex.IsMatch(expression))
            {
                var match = operatorRegex.Match(expression);
                var groups = match.Groups;
                Vector4 value = GetVectorValue(groups[1].Value);
                var op = groups[2].Value;


                list.Add(new Pair<Vector4, string>(value, op));

                expression = operatorRegex.Replace(expression, "", 1);
            }

            Vector4 lastValue = GetVectorValue(expression);
            list.Add(new Pair<Vector4, string>(lastValue, ""));
            return list;
        }

        /// <summary>
        /// Reads one operand: a vector literal member by member, a Vector save variable as it is,
        /// or anything else as a float expression copied into all four components. So "2" becomes
        /// (2,2,2,2) and scales every component when multiplied.
        /// </summary>
        private static Vector4 GetVectorValue(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                Debug.LogWarning("Bool expression key is null");
                return Vector4.zero;
            }
            expression = expression.Trim();
            
            // it is a vector literal
            if (vectorRegex.IsMatch(expression))
            {
                Vector4 vector = new Vector4(0, 0, 0, 0);
                var groups = vectorRegex.Match(expression).Groups;
                // '_' is turned back into '-' to undo the encoding that VectorToString applies to
                // negative numbers.
                vector.x = SolveFloatExpression(groups[1].Value.Replace('_', '-'));
                vector.y = SolveFloatExpression(groups[2].Value.Replace('_', '-'));
                if (groups.Count > 3)
                {
                    vector.z = SolveFloatExpression(groups[3].Value.Replace('_', '-'));
                }

                if (groups.Count > 4)
                {
                    vector.w = SolveFloatExpression(groups[4].Value.Replace('_', '-'));
                }

                return vector;
            }

            // it is a save variable
            if (GameManager.Instance.saveManager.HasVariable(expression, out var value))
            {
                // A name with no variable, or a variable that is not a Vector, falls through to
                // the float path below, which still resolves Number variables and "name.x"
                // elements.
                if (value.type == VariableType.Vector)
                    return value.asVector;
            }

            // ELSE
            // it is a float: we return a vector with the float value
            var scalar = SolveFloatExpression(expression);
            return new Vector4(scalar, scalar, scalar, scalar);
        }

        /// <summary>
        /// Folds each '*' or '/' into the entry on its left: that entry takes the combined vector
        /// and the right entry's operator, and the right entry is removed. The index does not
        /// advance after a fold, so "a*b/c" collapses into one entry first; afterwards only '+',
        /// '-' and the final "" operators remain.
        /// </summary>
        private static List<Pair<Vector4, string>> VectorExpressionMultiplyAndDivide(List<Pair<Vector4, string>> list)
        {
            int i = 0;
            while (i < list.Count - 1)
            {
                // Multiplication operator
                if (list[i].y == "*")
                {
                    var pair = list[i];
                    pair.x = MultiplyVector(pair.x, list[i + 1].x);
                    pair.y = list[i + 1].y;
                    list[i] = pair;
                    list.RemoveAt(i + 1);
                }
                // Division operator
                else if (list[i].y == "/")
                {
                    var pair = list[i];
                    pair.x = DivideVector(pair.x, list[i + 1].x);
                    pair.y = list[i + 1].y;
                    list[i] = pair;
                    list.RemoveAt(i + 1);
                }
                // Nothing, go on
                else
                {
                    i += 1;
                }
            }

            return list;
        }
        
        /// <summary>
        /// Folds the remaining entries into the first one, left to right. The operator stored with
        /// an entry applies between it and the next, so "a-b+c" is computed as (a-b)+c.
        /// </summary>
        private static List<Pair<Vector4, string>> VectorExpressionAddAndSubstract(List<Pair<Vector4, string>> list)
        {
            while (list.Count > 1)
            {
                var pair = list[0];
                // Subtraction operator
                if (pair.y == "-")
                {
                    pair.x = pair.x - list[1].x;
                }
                // Addition operator
                else
                {
                    pair.x = pair.x + list[1].x;
                }

                // The merged entry takes over the operator of the entry it absorbed, and that
                // operator decides the next step.
                pair.y = list[1].y;
                list[0] = pair;
                list.RemoveAt(1);
            }
            
            return list;
        }
        
        /// <summary>
        /// Multiplies component by component, not as a dot or cross product: [1;2;3;4]*[2;2;2;2]
        /// gives [2;4;6;8].
        /// </summary>
        private static Vector4 MultiplyVector(Vector4 a, Vector4 b)
        {
            Vector4 result = Vector4.zero;
            
            result.x = a.x * b.x;
            result.y = a.y * b.y;
            result.z = a.z * b.z;
            result.w = a.w * b.w;

            return result;
        }
        
        /// <summary>
        /// Divides component by component, and a zero divisor component gives 0 for that component.
        /// Example: [4;6;1;1]/[2;0;1;1] gives [2;0;1;1].
        /// </summary>
        private static Vector4 DivideVector(Vector4 a, Vector4 b)
        {
            Vector4 result = Vector4.zero;
            
            if (b.x == 0)
                result.x = 0;
            else
                result.x = a.x / b.x;
            
            if (b.y == 0)
                result.y = 0;
            else
                result.y = a.y / b.y;
            
            if (b.z == 0)
                result.z = 0;
            else
                result.z = a.z / b.z;
            
            if (b.w == 0)
                result.w = 0;
            else
                result.w = a.w / b.w;

            return result;
        }
        
        /// <summary>
        /// Writes all four components and then swaps every '-' for '_', so that
        /// VectorExpressionOperationList does not read a negative component as a subtraction;
        /// GetVectorValue swaps it back.
        /// </summary>
        private static string VectorToString(Vector4 vector)
        {
            var s = "[" + vector.x.ToString() + ";" + vector.y.ToString() + ";" + vector.z.ToString() + ";" +
                   vector.w.ToString() + "]";

            return s.Replace('-', '_');
        }
        #endregion
    }
}
