/*
 * Uses AdsMediationController's behaviour unchanged, adding no members of its own.
 */
using UnityEngine;

public class IronSourceMediationController : AdsMediationController
{

}
