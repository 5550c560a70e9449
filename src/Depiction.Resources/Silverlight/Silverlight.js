// Host-page helper for the web viewer: Silverlight.createObject writes the <object> tag that runs
// a Silverlight .xap inside a page element, with its size, background, minimum runtime version and
// InitParams, and an install link for a browser without the plug-in.
var Silverlight = Silverlight || {};

(function () {
    function encode(value) {
        return String(value).replace(/&/g, "&amp;").replace(/"/g, "&quot;").replace(/</g, "&lt;").replace(/>/g, "&gt;");
    }

    function param(name, value) {
        return '<param name="' + name + '" value="' + encode(value) + '" />';
    }

    var handlerCount = 0;

    // source: the .xap address; parentElement: the element the plug-in fills; id: the object's id;
    // properties: width, height, background, minRuntimeVersion; events: onError, onLoad (functions);
    // initParams: "key=value,key=value", handed to the application's Startup as InitParams.
    Silverlight.createObject = function (source, parentElement, id, properties, events, initParams) {
        properties = properties || {};
        events = events || {};
        var version = properties.minRuntimeVersion || "5.0.61118.0";
        var html = '<object id="' + encode(id) + '" data="data:application/x-silverlight-2," type="application/x-silverlight-2"'
            + ' width="' + encode(properties.width || "100%") + '" height="' + encode(properties.height || "100%") + '">'
            + param("source", source)
            + param("minRuntimeVersion", version)
            + param("autoUpgrade", "true");
        if (properties.background) html += param("background", properties.background);
        if (initParams) html += param("initParams", initParams);
        for (var name in events) {
            if (typeof events[name] !== "function") continue;
            // The plug-in calls its event handlers by global function name.
            var handlerName = "__silverlightHandler" + (handlerCount++);
            window[handlerName] = events[name];
            html += param(name, handlerName);
        }
        html += '<a href="https://go.microsoft.com/fwlink/?LinkID=149156&amp;v=' + encode(version) + '" style="text-decoration:none">'
            + 'Get Microsoft Silverlight to view this depiction.</a></object>';
        if (parentElement) parentElement.innerHTML = html;
        return html;
    };
})();
