/*
 * Declares a MonoBehaviour component that has no fields or methods.
 */
using System;
using Random=UnityEngine.Random;
using UnityEngine;

public class BenchmarkPlayer : MonoBehaviour 
{
}
