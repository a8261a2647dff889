// Example program of the JS interactor. The host runs the file, then calls init() once, start(),
// run() every JsRunInterval ms and stop(); init, start and stop return true to go on.
// The API: logInfo/logWarn/logError, include, registerCheque/registerEvent/registerInventoryItems,
// setKpiValues, descriptor.JsConfig, extensionDataPath and the Odbc* types.

function init() {
    logInfo("example.js init, data path: " + extensionDataPath);
    return true;
}

function start() {
    logInfo("example.js start");
    return true;
}

function run() {
    logInfo("example.js run");
}

function stop() {
    logInfo("example.js stop");
    return true;
}
