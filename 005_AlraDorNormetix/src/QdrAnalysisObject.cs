/*
 * A hit marker that learns its body part from a CharacterHitRedirector found on itself or a parent
 * when activated. Validate then overwrites isHit to match the configured mode.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class QdrAnalysisObject : DrillAnalyzableObject
    {
        BodyPart bodyPart = BodyPart.None;
        public override void OnActivate()
        {
            base.OnActivate();

            var characterHit = transform.GetComponentInParent<CharacterHitRedirector>();
            if (characterHit != null)
            {
                bodyPart = characterHit.BodyPart;
            }
            else
            {
                bodyPart = BodyPart.None;
            }
        }

        public void Validate(QdrManager.QdrBodyValidHit validHit)
        {
            // A marker with no body part is never valid, whatever the mode.
            if (bodyPart == BodyPart.None)
            {
                isHit = false;
                return;
            }

            bool valid = false;
            // Everything accepts any part, HeadBody accepts head or body, and Head accepts only
            // the head. Any other mode value leaves valid false.
            switch (validHit)
            {
                case QdrManager.QdrBodyValidHit.Everything:
                    if (bodyPart != BodyPart.None)
                        valid = true;
                    break;
                case QdrManager.QdrBodyValidHit.HeadBody:
                    if (bodyPart == BodyPart.Head || bodyPart == BodyPart.Body)
                        valid = true;
                    break;
                case QdrManager.QdrBodyValidHit.Head:
                    if (bodyPart == BodyPart.Head)
                        valid = true;
                    break;
            }
            isHit = valid;
        }
    }
}
