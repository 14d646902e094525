/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public class Mix : MonoBehaviour
{
    
}
