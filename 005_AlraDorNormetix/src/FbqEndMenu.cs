/*
 * End-of-course panel that shows a course result's score and two pass/fail lines, and can hide all
 * three indicators together.
 */
using AlraDor.Independent;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqEndMenu : DrillEndMenuBase
    {
        [SerializeField]
        private TMP_Text instructorPassText;
        [SerializeField]
        private TMP_Text normalPassText;

        [SerializeField]
        private TMP_Text scoreText;

        internal void DisplayCourseResult(CourseResult result)
        {
            this.SetIndicatorState(true);

			// The score is hits out of a fixed 50; for example, 37 hits show as "37/50 - 74%".
			this.scoreText.SetText($"{result.shotsHit}/50 - {(result.shotsHit / 50f) *100f}%", true );
            
            // The instructor verdict and the normal verdict come from separate CourseResult
            // properties and can differ.
            string text = result.PassedInstructor ? "PASSED" : "FAILED";
            this.instructorPassText.SetText($"Instructor: {text}", true);
            
            text = result.Passed ? "PASSED" : "FAILED";
            this.normalPassText.SetText($"Normal: {text}", true);
        }

        internal void SetIndicatorState(bool visible)
        {
            this.instructorPassText.gameObject.SetActive(visible);
            this.normalPassText.gameObject.SetActive(visible);
            this.scoreText.gameObject.SetActive(visible);
        }

        internal void HideIndicators(CourseResult result)
        {
            this.SetIndicatorState(false);
        }

        internal bool IsActive()
        {
            return isActive;
        }

       
    }


}
