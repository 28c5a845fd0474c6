using UnityEngine;

/// <summary>
/// The entry lists of a person's profile, one child per multi-entry category in button order.
/// </summary>
public class ProfileCategories : MonoBehaviour
{
    public GameObject _appearanceGO;
    public GameObject _backgroundGO;
    public GameObject _attitudeGO;
    public GameObject _activitiesGO;
    public GameObject _aliasesGO;
    public GameObject _communicationGO;
    public GameObject _contactsGO;
}
