/*
 * Lists the body parts a shot can hit, with None as an option, and declares a receiver interface
 * that takes the ShootObject and the part.
 */
using AlraDor.NormetixCore;


	public enum BodyPart
	{
		Head,
		Body,
		Arm,
		Leg,
		None
	}
	public interface IBodyHitReceiver
	{
		public void ReceiveBodyHit(ShootingHandler.ShootObject hit, BodyPart bodyPart);
	}
