/*
 * Defines a MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

using ObteRia;

public class Loc06Actions : MonoBehaviour
{
}
