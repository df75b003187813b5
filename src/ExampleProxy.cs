/*
 * A BaseProxy for ExampleModel whose Start caches the shared ExampleProxy instance.
 */
using UnityEngine;

public class ExampleProxy : BaseProxy <ExampleModel>
{
    ExampleProxy exampleProxy;

    public ExampleProxy()
    {
    }

    public void Start()
    {
        exampleProxy = ExampleProxy.GetInstance<ExampleProxy>();
    }
}
