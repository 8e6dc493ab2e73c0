/*
 * Finds matching square-bracket pairs in a string using a stack of open positions, producing each
 * pair's text, brackets included, and its nesting depth.
 */
namespace MILAVEX.CaseDesigner.Core
{
    public static class ParseTextHelper
    {
        /// <summary>
        /// This is a lazy iterator, so pairs come out as they close and inner pairs precede outer
        /// ones. The unclosed-bracket error is raised only after every pair has been enumerated.
        /// </summary>
        public static IEnumerable<BracketPair> ParseBracketPairs(string text)
        {
            var startPositions = new Stack<int>();
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                switch (ch)
                {
                    case '[':
                        startPositions.Push(i);
                        break;
                    case ']' when startPositions.Count == 0:
                        throw new ArgumentException($"mismatched end bracket at index {i}");
                    case ']':
                    {
                        // Depth counts the enclosing open brackets, so the outermost is 0. For
                        // "[a[b]]", "[b]" gets depth 1 and "[a[b]]" gets depth 0.
                        var depth = startPositions.Count - 1;
                        var startIndex = startPositions.Pop();
                        yield return new BracketPair(text, startIndex, i, depth);
                        break;
                    }
                }
            }

            if (startPositions.Count > 0)
            {
                throw new ArgumentException($"mismatched start brackets, {startPositions.Count} total");
            }
        }
    }

    public readonly struct BracketPair
    {
        public int Depth { get; }
        
        public string Content { get; }

        public BracketPair(string input, int startIndex, int endIndex, int depth)
        {
            if (startIndex > endIndex)
                throw new ArgumentException("_startIndex must be less than _endIndex");

            Depth = depth;
            // The length is end minus start plus one, so both brackets are included.
            Content = input.Substring(startIndex, endIndex - startIndex + 1);
        }
    }
}
