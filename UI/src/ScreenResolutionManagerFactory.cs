/*
 * Returns a new ResolutionManagerW10D on every call; no platform check is made.
 */
using UnityEngine;


public class ScreenResolutionManagerFactory
{
	public IResolutionManager CreateResolutionManager(){
		return new ResolutionManagerW10D();
	}
}
