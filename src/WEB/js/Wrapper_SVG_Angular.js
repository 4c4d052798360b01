/* The functions that the click handlers in the diagrams call on parent (-modifiedSvgGraphics writes
   them): each passes the click on to its controller. */
function callController(id, call) {
    var scope = angular.element(document.getElementById(id)).scope();
    scope.$apply(function () { call(scope); });
}

function WrapperSvgAngular(blockId) {
    callController('ctrlParameterSetting', function (scope) { scope.openBlock(blockId); });
}

function WrapperOpenSvg(subsystem) {
    callController('ctrlModelSvg', function (scope) { scope.openSubsystem(subsystem); });
}

function WrapperOpenTrace(ref) {
    callController('ctrlTraceHandler', function (scope) { scope.openTrace(ref); });
}
