// The tab's client id: kept in sessionStorage, so it survives reloads of the tab but each tab gets
// its own. ClientIdentityProvider reads it; a restart or factory reset clears it.
window.clientIds = {
    key: "encoderStudio.instanceId",
    getInstanceId: function () {
        let id = sessionStorage.getItem(this.key);
        if (!id) {
            id = (crypto.randomUUID ? crypto.randomUUID() : String(Date.now()) + Math.random().toString(16).slice(2)).replace(/-/g, "");
            sessionStorage.setItem(this.key, id);
        }
        return id;
    },
    clearInstanceId: function () {
        sessionStorage.removeItem(this.key);
    }
};
