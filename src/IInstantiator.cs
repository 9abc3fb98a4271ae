/*
 * Declares a single parameterless Instantiate operation for implementing types.
 */
using UnityEngine;
using Talvavan.AI;


public interface IInstantiator
{

    void Instantiate();
}
