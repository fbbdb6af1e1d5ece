/*
 * Parses short query strings of the form _function(term&term|term) and searches a tree of IDfxHook
 * nodes for nodes that satisfy them. FindNode first checks the string against a regular expression
 * and looks the function name up in a table of search routines. It then strips out the text
 * between the first '(' and the next ')' and passes that predicate, together with the parser's
 * start node, to the routine. Each routine walks the tree downward, upward or both, and calls
 * CheckMatch on every node it visits. CheckMatch evaluates name, type, id and state terms strictly
 * from left to right. Every match is appended to one list, which FindNode returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Intel.DAL.Services.DfxHooks
{
    /// <summary>
    /// Internal to this assembly; each parser is bound to a single start node for its whole
    /// lifetime.
    /// </summary>
    internal class HookSNLParser
    {
        /// <summary>
        /// The shared signature of every search routine: the predicate text without its
        /// parentheses, the list that collects matches, and the node the search starts from.
        /// </summary>
        delegate void FindFunction(string expression, List<IDfxHook> matchList, IDfxHook currentNode);

        // Variables
        readonly DfxHookComposite _oNode; 
        /// <summary>
        /// Maps each accepted function name to its routine. Lookups ignore case, although the
        /// verification regex only admits lowercase letters after the underscore.
        /// </summary>
        readonly SerializableDictionary<string, FindFunction> _oSupportedExpr = new SerializableDictionary
            <string, FindFunction>(StringComparer.OrdinalIgnoreCase)
                {
                    {"_findalldown", FindAllDown},
                    {"_findallup", FindAllUp},
                    {"_findallupdown", FindAllUpDown},
                    {"_finddown", FindDown},
                    {"_findfirstdown", FindFirstDown},
                    {"_findfirstup", FindFirstUp},
                    {"_findfirstupdown", FindFirstUpDown},
                    {"_findupdown", FindUpDown}
                };

        /// <summary>
        /// Matches an underscore and the run of lowercase letters after it; VerifyExpression takes
        /// the first such run in the whole expression as the function name.
        /// </summary>
        const string c_strRegExpSupportedFunction = "_([a-z])+";
        /// <summary>
        /// The keywords that may begin a term; each must be lowercase and followed directly by '='.
        /// </summary>
        const string c_strRegExpSupportedSearchParam = "(name|type|state|id)=";
        /// <summary>
        /// Characters allowed in a term's value: letters, digits, underscore, asterisk, whitespace
        /// and dot. Any other character ends the value, so '=', '&amp;', '|' and parentheses can
        /// never be part of it.
        /// </summary>
        const string c_strRegExpSupportedChars = @"([a-zA-Z0-9_\*\s\.])*";
        /// <summary>
        /// The two joining operators: &amp; means AND and | means OR.
        /// </summary>
        const string c_strRegExpLogicalOps = @"(\&|\|)";

        /// <summary>
        /// The whole-expression check: a function name, '(', one term, any number of
        /// operator-and-term pairs, then ')'. It has no ^ or $ anchors, so Regex.Match succeeds
        /// whenever this shape appears anywhere in the string, for example inside
        /// "x_finddown(name=a)y".
        /// </summary>
        const string c_strMainCheckMatchExp = "_([a-z])+" + "\\((name|type|state|id)=" + c_strRegExpSupportedChars + "(" + c_strRegExpLogicalOps + c_strRegExpSupportedSearchParam + c_strRegExpSupportedChars + ")*" + "\\)";
        /// <summary>
        /// Matches one term: a keyword, '=' and the longest run of allowed value characters. From
        /// "name=core 1*&amp;state=loaded" it takes "name=core 1*", space included.
        /// </summary>
        const string c_strMatchRegExp = c_strRegExpSupportedSearchParam + "(" + c_strRegExpSupportedChars + ")*";

        /// <summary>
        /// Stores the object returned by Clone() on the given node; every FindNode call on this
        /// parser starts from that stored object.
        /// </summary>
        internal HookSNLParser(DfxHookComposite initialNode)
        {
            _oNode = (DfxHookComposite)initialNode.Clone();
        }

        /// <summary>
        /// Returns a new list on each call. A valid expression that finds nothing yields an empty
        /// list, while an invalid one throws an Exception whose message is the text produced by
        /// VerifyExpression.
        /// </summary>
        internal List<IDfxHook> FindNode(string expression)
        {
            string functionName = "";
            List<IDfxHook> matchList = new List<IDfxHook>();

            if (VerifyExpression(expression, out functionName))
            {
                // Takes the text between the first '(' and the next ')'. For
                // "_finddown(name=core*&state=loaded)" the predicate is "name=core*&state=loaded".
                string predicateList = expression.Substring(expression.IndexOf("(") + 1);
                predicateList = predicateList.Remove(predicateList.IndexOf(")"));
                // Calls the routine registered under the name. The start node is the parser's
                // stored node, which FindAllUp and FindFirstUp move upward.
                _oSupportedExpr[functionName](predicateList, matchList, _oNode);
            }
            else throw new Exception(functionName);
            return matchList;
        }

        /// <summary>
        /// On success, message holds the function name that FindNode uses as the table key; on
        /// failure, it holds a description that FindNode throws.
        /// </summary>
        bool VerifyExpression(string expression, out string message)
        {
            Match match = Regex.Match(expression, c_strMainCheckMatchExp);

            if (match.Success)
            {
                string func = Regex.Match(expression, c_strRegExpSupportedFunction).ToString(); 

                // The shape check accepts any lowercase name, so this step rejects names that have
                // no registered routine, such as "_findnothing".
                if (!_oSupportedExpr.ContainsKey(func))
                {
                    message = String.Format("{0} is not a supported expression on this implementation. I'm sorry about that dude.", func);
                    return false;
                }
                message = func;
                return true;
            }
            message = "The expression is not a valid form of the SNL strings";
            return false;
        }

        // Check the whole predicate
        static bool CheckMatch(string predicate, IDfxHook currentNode)    // only one per time
        {
            // Terms are evaluated strictly left to right with no operator precedence. The first
            // term sets the result and each later term is folded in with the operator before it,
            // so "name=a|name=b&state=loaded" means (a OR b) AND loaded.
            bool top = true;
            bool bFinalResult = false;
            bool _firstIteration = true;
            // Holds the operator seen before the next term; its starting value of true is never
            // used, because the first term is assigned rather than combined.
            bool bIsAndOperator = true;

            while (top)
            {
                bool matchResult = false;

                // Earlier terms and operators have already been cut off the front of predicate, so
                // in a well-formed predicate this finds the term at its start.
                Match nextMatch = Regex.Match(predicate, c_strMatchRegExp);

                // Splitting "state=loaded" on '=' gives the keyword and the value; because the
                // value pattern excludes '=', a matched term splits into exactly two parts.
                string[] arrSplitResult = nextMatch.ToString().Split('=');
                
                if (arrSplitResult.Length == 2)
                {
                    // name
                    if (arrSplitResult[0] == "name")
                    {
                        // A * in the value switches the test from exact, case-sensitive equality
                        // to an anchored regex.
                        if (arrSplitResult[1].Contains("*"))
                        {
                            // Escapes dots so they match only a literal dot once the value becomes
                            // a regex; for example, "a.b*" becomes ^a\.b.*$.
                            if (arrSplitResult[1].Contains(@".")) arrSplitResult[1] = arrSplitResult[1].Replace(@".", "\\.");
                            
                            // Replaces * with a pattern that allows any run of characters.
                            // The match is anchored, so "ab*" matches only names starting with
                            // "ab".
                            string modifedSearchCriteria = "^" + arrSplitResult[1].Replace(@"*", ".*") + "$";
 
                            matchResult = Regex.Match(currentNode.Name, modifedSearchCriteria).Success;
                        }
                        else matchResult = (currentNode.Name == arrSplitResult[1]);
                    }
                    // type
                    else if (arrSplitResult[0] == "type")
                    {
                        // A type term is compared against the node's Path, using the same wildcard
                        // rules as a name term.
                        if (arrSplitResult[1].Contains("*"))
                        {
                            if (arrSplitResult[1].Contains(@".")) arrSplitResult[1] = arrSplitResult[1].Replace(@".", "\\.");

                            string modifedSearchCriteria = "^" + arrSplitResult[1].Replace(@"*", ".*") + "$";
                            
                            matchResult = Regex.Match(currentNode.Path, modifedSearchCriteria).Success;
                        }
                        else matchResult = (currentNode.Path == arrSplitResult[1]);
                    }
                    // id, this should be used only with unique elements
                    else if (arrSplitResult[0] == "id")
                    {
                        if (arrSplitResult[1].Contains("*"))
                        {
                            if (arrSplitResult[1].Contains(@".")) arrSplitResult[1] = arrSplitResult[1].Replace(@".", "\\.");

                            string modifedSearchCriteria = "^" + arrSplitResult[1].Replace(@"*", ".*") + "$";

                            // A node with a null Id never matches an id term. The wildcard form is
                            // case-sensitive, while the exact form compares lowercased strings, so
                            // id=ABC matches an Id of "abc".
                            matchResult = currentNode.Id != null && Regex.Match(currentNode.Id, modifedSearchCriteria).Success;
                        }
                        else matchResult = (currentNode.Id != null && currentNode.Id.ToLower() == arrSplitResult[1].ToLower());
                    }
                    // state
                    else
                    {
                        // Any keyword other than name, type or id is handled here as state.
                        // Enum.Parse ignores case, so state=LOADED works, but a word that names no
                        // EDfxState member throws ArgumentException.
                        EDfxState eState = (EDfxState)Enum.Parse(typeof(EDfxState), arrSplitResult[1], true);
                        matchResult = (currentNode.eDfxState == eState);
                    }

                    // The first term initialises the result instead of being combined with it.
                    if (_firstIteration)
                    {
                        bFinalResult = matchResult;
                    }
                    else
                    {
                        // Example: "name=core*&state=loaded" on a node named "core0" in state
                        // Released. The first term is true and '&' is found; the second term is
                        // false, so the result becomes false. With no | present, the loop ends and
                        // false is returned.
                        if (bIsAndOperator)
                        {
                            bFinalResult &= matchResult;
                            // Short-circuits AND: once the result is false and no | follows,
                            // later terms are never evaluated.
                            if (!bFinalResult && !predicate.Contains("|")) top = false;
                        }
                        else bFinalResult |= matchResult;
                    }


                    // Removes the evaluated term from the front so the next Regex.Match finds the
                    // term that follows.
                    predicate = predicate.Substring(nextMatch.ToString().Length);

                    // Looks for the next operator; {1} limits the match to a single character.
                    nextMatch = Regex.Match(predicate, @"[\&\|]{1}");

                    // If no operator is left, the last term has been evaluated.
                    if (nextMatch.ToString().Length == 0) top = false;
                    else
                    {
                        _firstIteration = false;

                        if (nextMatch.ToString() == "&")
                        {
                            bIsAndOperator = true;
                            // An & after a false result stops evaluation unless a | follows,
                            // since only an | term can make it true again.
                            if (!bFinalResult && !predicate.Contains("|")) top = false;
                        }
                        else 
                        {
                            bIsAndOperator = false;
                        }
                        // Drops the operator so the next iteration starts at the following term's
                        // keyword.
                        predicate = predicate.Substring(nextMatch.ToString().Length);
                    }
                }
            }
            return bFinalResult;

        }

        #region Find functions

        /// <summary>
        /// Searches depth-first through currentNode's descendants in GetChildrenNavs order, testing
        /// each child but never currentNode itself. A child that does not match is always searched
        /// below. A matching child is added and searched below only when goDownOnMatch is true, so
        /// false yields just the highest match on each branch.
        /// </summary>
        static void _FindAllDown(string predicate, List<IDfxHook> matchList, IDfxHook currentNode, bool goDownOnMatch)
        {
            List<IDfxHook> childrenList = currentNode.GetChildrenNavs();

            // A node with no children ends this branch of the recursion.
            if (childrenList.Count == 0)
                return;

            foreach (IDfxHook child in childrenList)
            {                
                if (CheckMatch(predicate, child))
                {
                    matchList.Add(child);
                    if (goDownOnMatch) _FindAllDown(predicate, matchList, child, goDownOnMatch); // match to match
                }
                else _FindAllDown(predicate, matchList, child, goDownOnMatch);
            }
        }

        /// <summary>
        /// Collects every matching descendant, including matches nested under other matches.
        /// </summary>
        static void FindAllDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            _FindAllDown(expr, matchList, currentNode, true);
        }

        /// <summary>
        /// Climbs one ancestor at a time until MoveToParent returns false, testing each ancestor
        /// but not the start node. The loop relies on MoveToParent moving currentNode itself. Here
        /// currentNode is the parser's stored node, so the position it ends on carries over into
        /// later FindNode calls on the same parser.
        /// </summary>
        static void FindAllUp(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            while (currentNode.MoveToParent())
            {
                // Adds a DfxHookComposite built from the node at this step rather than currentNode
                // itself. currentNode is one object that keeps moving, so adding it would put the
                // same object into the list for every match.
                if (CheckMatch(expr, currentNode))
                    matchList.Add(new DfxHookComposite(currentNode as DfxHookComposite));
            }
        }

        /// <summary>
        /// Searches outside the start node's own subtree. At each level it tests the parent, then
        /// each other child of that parent together with all of that child's descendants, then
        /// repeats from the parent. It moves a DfxHookComposite built from currentNode, not
        /// currentNode itself.
        /// </summary>
        static void FindAllUpDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            IDfxHook nodeCpy = new DfxHookComposite(currentNode as DfxHookComposite);

            if (nodeCpy.MoveToParent())
            {
                List<IDfxHook> children = nodeCpy.GetChildrenNavs();
                if (CheckMatch(expr, nodeCpy))
                    matchList.Add(nodeCpy);

                foreach (IDfxHook child in children)
                {
                    // All Sibling
                    if ((child as DfxHookComposite).Current != (currentNode as DfxHookComposite).Current)
                    {
                        if (CheckMatch(expr, child))
                            matchList.Add(child);

                        FindAllDown(expr, matchList, child);
                    }
                }

                // Recurses from the parent, which becomes the node to skip. Starting at A1 under A
                // under root, the first level covers A, A2 and everything below A2. The second
                // level covers root and root's children other than A, with their subtrees.
                FindAllUpDown(expr, matchList, nodeCpy);
            }
        }

        /// <summary>
        /// Collects matching descendants but does not search below a match, so a match nested
        /// inside another match is left out.
        /// </summary>
        static void FindDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            _FindAllDown(expr, matchList, currentNode, false);
        }

        /// <summary>
        /// Adds at most one node: the first match in depth-first order. Each child is tested before
        /// its subtree, and its subtree is searched before the next sibling.
        /// </summary>
        static void FindFirstDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            List<IDfxHook> children = currentNode.GetChildrenNavs();

            foreach (IDfxHook child in children)
            {
                if (CheckMatch(expr, child))
                {
                    matchList.Add(child);
                    break;
                }
                FindFirstDown(expr, matchList, child);
                // Stops once the recursive call has found the match. The test for exactly 1
                // assumes matchList was empty when the search began, which holds for both callers
                // here.
                if (matchList.Count == 1) break;
            }
        }

        /// <summary>
        /// Finds the nearest matching ancestor of the start node. Unlike FindAllUp, it adds
        /// currentNode itself, which no longer moves after the break. That node is the parser's
        /// stored node, left wherever the climb stopped.
        /// </summary>
        static void FindFirstUp(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            while (currentNode.MoveToParent())
            {
                if (CheckMatch(expr, currentNode))
                {
                    matchList.Add(currentNode);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same level order as FindAllUpDown but returns at the first match. It tests the
        /// parent first, then each other child of the parent followed by that child's subtree, then
        /// moves one level up.
        /// </summary>
        static void FindFirstUpDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            IDfxHook nodeCpy = new DfxHookComposite(currentNode as DfxHookComposite);

            if (nodeCpy.MoveToParent())
            {
                List<IDfxHook> children = nodeCpy.GetChildrenNavs();
                if (CheckMatch(expr, nodeCpy))
                {
                    matchList.Add(nodeCpy);
                    return;
                }

                foreach (IDfxHook child in children)
                {
                    // All Sibling
                    if ((child as DfxHookComposite).Current != (currentNode as DfxHookComposite).Current)
                    {
                        if (CheckMatch(expr, child))
                        {
                            matchList.Add(child);
                            return;
                        }

                        FindFirstDown(expr, matchList, child);
                        // FindFirstDown adds at most one node, so any entry in the list means the
                        // search is finished.
                        if (matchList.Count > 0) return;
                    }
                }

                FindFirstUpDown(expr, matchList, nodeCpy);
            }
        }

        /// <summary>
        /// Like FindAllUpDown, except that FindDown gathers only the highest matches under each
        /// other child. The climb also stops at the first ancestor that matches, after that
        /// ancestor's other children have still been searched.
        /// </summary>
        static void FindUpDown(string expr, List<IDfxHook> matchList, IDfxHook currentNode)
        {
            IDfxHook nodeCpy = new DfxHookComposite(currentNode as DfxHookComposite);

            if (nodeCpy.MoveToParent())
            {
                List<IDfxHook> children = nodeCpy.GetChildrenNavs();
                bool bMatch = false;
                if (CheckMatch(expr, nodeCpy))
                {
                    matchList.Add(nodeCpy);
                    bMatch = true;
                }

                foreach (IDfxHook child in children)
                {
                    // All Sibling
                    if ((child as DfxHookComposite).Current != (currentNode as DfxHookComposite).Current)
                    {
                        // A matching sibling is added, and FindDown still searches below it,
                        // because FindDown tests only the sibling's children.
                        if (CheckMatch(expr, child))
                            matchList.Add(child);

                        FindDown(expr, matchList, child);
                    }
                }

                // A matching parent ends the climb, so no ancestor above it is searched.
                if (!bMatch)
                    FindUpDown(expr, matchList, nodeCpy);
            }
        }
        #endregion
    }
}
