// Example program of the JS price updater. The host runs the file and calls init() once; on each
// poll watchFilter(path) picks the files and processFiles(files) handles them.
// The API: logInfo/logWarn/logError, include, registerPricePosition(name, { Category, Price, ExtId })
// and finishFileProcessing(path); CLR types such as System.IO.File are reachable.

function init() {
    logInfo("price example.js init");
    return true;
}

function watchFilter(path) {
    return /\.csv$/i.test(path);
}

// Each line "name,category,price[,ext id]" gives one price position.
function processFiles(files) {
    for (var i = 0; i < files.length; i++) {
        var lines = System.IO.File.ReadAllLines(files[i]);
        for (var j = 0; j < lines.length; j++) {
            var fields = lines[j].split(",");
            if (fields.length < 3 || fields[0].trim() === "") continue;
            var props = { Category: fields[1].trim(), Price: fields[2].trim() };
            if (fields.length > 3) props.ExtId = fields[3].trim();
            registerPricePosition(fields[0].trim(), props);
        }
        finishFileProcessing(files[i]);
    }
}
