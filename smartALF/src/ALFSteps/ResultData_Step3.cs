/*
 * Immutable holder for step three's guiding ear text, which may be null.
 */
namespace smartALF.ALFSteps
{
    public class ResultData_Step3
    {
        public readonly string GuidingEar;

        public ResultData_Step3(string guidingEar)
        {
            this.GuidingEar = guidingEar;
        }
    }
}
