/*
 * Adds a Qte flag to KnowledgeController, kept in mQte and returned unchanged.
 */
using UnityEngine;

public class BaronKnowledgeController : KnowledgeController
{
    bool mQte;
    public bool Qte
    {
        get { return mQte; }
        set { mQte = value; }
    }
}
