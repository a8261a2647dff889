/*
 * Configuration for one JS interactor. The constructor sets defaults: main script example.js, run
 * interval 5000, version 1, and an empty JsConfig that scripts can reach through the descriptor
 * global.
 */
using System.Collections.Generic;
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.JsInteractor
{
    public class JsInteractorDescriptor : BaseDescriptor
    {
        public int JsInteractorVer { get; set; }
        public string JsFileName { get; set; }
        public int JsRunInterval { get; set; }
        public Dictionary<string, object> JsConfig { get; set; }

        public JsInteractorDescriptor()
        {
            Interactor = new GenericInteractorExt();
            Description = "Generic JS Interactor";
            JsInteractorVer = 1;
            JsFileName = "example.js";
            JsRunInterval = 5000;
            JsConfig = new Dictionary<string, object>();
        }
    }
}
