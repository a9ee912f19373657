// Chart helpers: a resize nudge after panels open or close, the size of a chart's drawing, and a
// PNG picture (base64, no data: prefix) of a page region, made from the SVG drawings inside it on
// a white background.
window.talranorChartExport = {
    notifyResize: function () {
        window.dispatchEvent(new Event("resize"));
    },
    plotAreaSize: function (elementId) {
        const el = document.getElementById(elementId);
        if (!el) return null;
        const target = el.querySelector("svg") || el;
        const r = target.getBoundingClientRect();
        return [r.width, r.height];
    },
    captureElementAsPngBase64: async function (selector) {
        const root = document.querySelector(selector) || document.getElementById(selector);
        if (!root) return null;
        const box = root.getBoundingClientRect();
        const scale = window.devicePixelRatio || 1;
        const canvas = document.createElement("canvas");
        canvas.width = Math.max(1, Math.round(box.width * scale));
        canvas.height = Math.max(1, Math.round(box.height * scale));
        const ctx = canvas.getContext("2d");
        ctx.scale(scale, scale);
        ctx.fillStyle = "#ffffff";
        ctx.fillRect(0, 0, box.width, box.height);
        for (const svg of root.querySelectorAll("svg")) {
            const r = svg.getBoundingClientRect();
            if (r.width < 1 || r.height < 1) continue;
            const clone = svg.cloneNode(true);
            clone.setAttribute("xmlns", "http://www.w3.org/2000/svg");
            clone.setAttribute("width", r.width);
            clone.setAttribute("height", r.height);
            const url = "data:image/svg+xml;charset=utf-8," + encodeURIComponent(new XMLSerializer().serializeToString(clone));
            await new Promise(function (resolve) {
                const img = new Image();
                img.onload = function () { ctx.drawImage(img, r.left - box.left, r.top - box.top, r.width, r.height); resolve(); };
                img.onerror = function () { resolve(); };
                img.src = url;
            });
        }
        return canvas.toDataURL("image/png").split(",")[1];
    }
};
