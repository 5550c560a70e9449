// Helper of the published depiction's page (DepictionViewer.html): reports errors of the viewer
// in the page instead of leaving it blank.
function onViewerError(sender, args) {
    var host = document.getElementById("host");
    var message = document.createElement("p");
    message.textContent = "The depiction could not be shown: " + (args && args.ErrorMessage ? args.ErrorMessage : "unknown error");
    host.appendChild(message);
}
