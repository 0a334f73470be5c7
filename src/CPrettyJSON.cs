/*
 * Re-indents a JSON string in one pass. After openers and commas it adds a line break and four
 * spaces per level; before closers it adds a line break and steps the level down; after a colon it
 * adds a space. A quotes flag leaves characters inside strings untouched. Other characters,
 * whitespace included, are copied as they come.
 */
using System;
using System.Text;
using System.Linq;

public class CPrettyJSON
{
    private const string INDENT_STRING = "    ";
    public static string FormatJson( string str )
    {
        int indentation = 0;

        bool quotes = false;

        StringBuilder sb = new StringBuilder();

        for ( int i = 0 ; i < str.Length ; i++ )
        {
            char ch = str[ i ];

            switch ( ch )
            {
                case '[':
                case '{':

                    sb.Append( ch );

                    if ( quotes )
                        break;

                    sb.AppendLine();

                    // Example: {"a":1} becomes an opening brace, a line with four spaces and "a":
                    // 1, then the closing brace. An empty [] becomes [, a line of indent, then ].
                    Enumerable.Range( 0, ++indentation ).ForEach( item => sb.Append( INDENT_STRING ) );
                    break;

                case ']':
                case '}':

                    if ( !quotes )
                    {
                        sb.AppendLine();

                        // More closers than openers push the level below zero, and
                        // Enumerable.Range then throws.
                        Enumerable.Range( 0, --indentation ).ForEach( item => sb.Append( INDENT_STRING ) );
                    }

                    sb.Append( ch );
                    break;

                case '\"':
                    sb.Append( ch );

                    bool escaped = false;
                    int index = i;

                    // Counts the backslashes directly before the quote. An odd count means the
                    // quote is escaped and does not toggle the flag, so \" stays inside the string
                    // while \\" ends it.
                    while ( index > 0 && str[ --index ] == '\\' )
                        escaped = !escaped;

                    if ( !escaped )
                        quotes = !quotes;

                    break;

                case ',':

                    sb.Append( ch );

                    if ( quotes )
                        break;

                    sb.AppendLine();

                    Enumerable.Range( 0, indentation ).ForEach( item => sb.Append( INDENT_STRING ) );
                    break;

                case ':':

                    sb.Append( ch );

                    if ( quotes )
                        break;

                    sb.Append( " " );
                    break;

                default:
                    sb.Append( ch );
                    break;
            }
        }

        return sb.ToString();
    }
}

static class Extensions
{
    /// <summary>
    /// Runs the action on every item immediately, unlike a deferred LINQ operator.
    /// </summary>
    public static void ForEach<T>( this System.Collections.Generic.IEnumerable<T> ie, Action<T> action )
    {
        foreach ( var i in ie )
        {
            action( i );
        }
    }
}
