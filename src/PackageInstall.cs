/*
 * A component whose Start and Update bodies are both empty.
 */
using System.IO.Compression;
using UnityEngine;
using Ionic.Zip;

public class PackageInstall : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
