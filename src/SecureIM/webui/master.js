// Functions of the web admin UI that the pages call and that no page defines itself.

function confirmRemove() {
	return confirm("Remove?");
}

var removeClicked = false;

function removeMsgClicked() {
	removeClicked = true;
}

// The "messages" form is submitted only after its remove button was pressed and something is
// ticked.
function isValid() {
	if (!removeClicked)
		return false;
	removeClicked = false;
	var f = document.forms["messages"];
	for (var i = 0; i < f.elements.length; i++) {
		var e = f.elements[i];
		if (e.type == "checkbox" && (e.name == "recvid" || e.name == "sentid") && e.checked)
			return confirmRemove();
	}
	alert("Nothing is selected.");
	return false;
}

function markAll(all, name) {
	var f = document.forms["messages"];
	for (var i = 0; i < f.elements.length; i++) {
		if (f.elements[i].name == name)
			f.elements[i].checked = f.elements[all].checked;
	}
}

function markRecvSelected() {
	markAll("allrecvid", "recvid");
}

function markSentSelected() {
	markAll("allsentid", "sentid");
}
