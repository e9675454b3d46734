/*
 * Value struct pairing a test text with whether that test was correct.
 */
namespace smartALF.Model
{
    public struct DetailViewResultsItem
    {
        public bool IsCorrect;

        public string TestText;
    }
}
