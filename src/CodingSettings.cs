/*
 * Lists the named encoding setting choices, with Custom as the last.
 */
namespace AMVComplex2
{
    enum CodingSettings
    {
        Amvnews,
        Delux,
        Weltaren,
        Custom
    }
}
