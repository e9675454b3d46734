/*
 * Holds immutable result bundles. ResultData groups general info, per-step results for steps 3 to
 * 6, and an optional Revoloud report. Its three constructors cover steps only, Revoloud only, or
 * both. Fields a constructor does not set stay null, so readers must check them.
 */
using smartALF.ALFSteps;
using smartALF.Revoloud;

namespace smartALF
{
    public class ResultData
    {
        /// <summary>
        /// All fields are readonly and can only be set in a constructor.
        /// </summary>
        public readonly ResultData_General General;

        public readonly ResultData_Step3 Step3;
        public readonly ResultData_Step4 Step4;
        public readonly ResultData_Step5 Step5;
        public readonly ResultData_Step6 Step6;

        public readonly RevoloudReportResult Revoloud;

        /// <summary>
        /// Revoloud stays null with this constructor.
        /// </summary>
        public ResultData(ResultData_General general, ResultData_Step3 step3, ResultData_Step4 step4, ResultData_Step5 step5, ResultData_Step6 step6)
        {
            this.General = general;
            this.Step3 = step3;
            this.Step4 = step4;
            this.Step5 = step5;
            this.Step6 = step6;
        }

        /// <summary>
        /// General and Step3 to Step6 stay null with this constructor.
        /// </summary>
        public ResultData(RevoloudReportResult revoloud)
        {
            Revoloud = revoloud;
        }

        public ResultData(ResultData_General general, ResultData_Step3 step3, ResultData_Step4 step4, ResultData_Step5 step5, ResultData_Step6 step6, RevoloudReportResult revoloud)
        {
            this.General = general;
            this.Step3 = step3;
            this.Step4 = step4;
            this.Step5 = step5;
            this.Step6 = step6;
            this.Revoloud = revoloud;
        }
    }

    public class ResultData_General
    {
        /// <summary>
        /// Holds the device name as given, with no validation, so it may be null.
        /// </summary>
        public readonly string CurrentDevice;

        public ResultData_General(string currentDevice)
        {
            this.CurrentDevice = currentDevice;
        }
    }
}
