/*
 * Declares a parser contract that turns a content string into an array of PathItem entries.
 */
namespace ProjectOwl
{
    public interface IParser
    {
        PathItem[] Parse(string content);
    }
}
